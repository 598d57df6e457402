/*
 * Names four ordered levels of separator width, from None through Strong.
 */
namespace Pridevex.Framework.UI.Controls.BitBox
{
    public enum SeparatorWidth
    {
        None,
        Weak,
        Normal,
        Strong
    }
}
