using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Pridevex.Framework
{
    /// <summary>
    /// A collection that reports each change through CollectionChanged. Between BeginUpdate and
    /// EndUpdate the changes are held back and reported once, as a reset, at EndUpdate.
    /// </summary>
    public class ObservableCollection<T> : Collection<T>
    {
        /// <summary>
        /// This is a nesting count. Only the EndUpdate that brings it back to zero can raise the
        /// held-back event.
        /// </summary>
        private int mUpdateCount;
        private bool mChangedWhileUpdating;

        public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;

        public void BeginUpdate()
        {
            mUpdateCount++;
        }

        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate is ignored, so the count never goes
            // negative. If nothing changed during the update, no event is raised. Example:
            // BeginUpdate, Add, Add, EndUpdate raises a single Reset.
            if (mUpdateCount == 0 || --mUpdateCount > 0 || !mChangedWhileUpdating)
                return;
            // The flag is cleared before raising, so changes a handler makes are reported
            // normally.
            mChangedWhileUpdating = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            // The event is raised after the base call, so handlers see the collection already
            // changed.
            base.InsertItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal, because afterwards the index no longer holds it.
            T item = this[index];
            base.RemoveItem(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        protected override void SetItem(int index, T item)
        {
            T oldItem = this[index];
            base.SetItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Clear reports a Reset, which carries no list of the removed items.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // During an update each change only marks the flag; individual Add and Remove details
            // are lost.
            if (mUpdateCount > 0)
            {
                mChangedWhileUpdating = true;
                return;
            }
            // Copying the handler to a local keeps a concurrent unsubscribe from leaving a null
            // between the check and the call.
            EventHandler<NotifyCollectionChangedEventArgs> handler = CollectionChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
