/*
 * Declares a two-way conversion between master-list items and target-list items.
 */
using System;

namespace ElnoZo.UI.Behaviours
{
    public interface IListItemConverter
    {
        Object Convert(Object masterListItem);
        Object ConvertBack(Object targetListItem);
    }
}
