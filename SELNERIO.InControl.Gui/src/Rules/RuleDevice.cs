/*
 * One selectable device row for the rule data window, holding an id, a name and a check state.
 * Setting the check state raises PropertyChanged, so a BindingList holding these rows reports item
 * changes.
 */
namespace SELNERIO.InControl.Gui.Rules
{
  using System;
  using System.ComponentModel;

  public class RuleDevice : INotifyPropertyChanged
    {


        public Guid deviceId { get; set; }
        public string deviceName { get; set; }
        bool _isChecked=false;
        public bool isChecked
        {
          get { return _isChecked; }
          set 
          {
            // Raises the event on every set, even when the value does not change.
            _isChecked = value;
            this.onPropertyChanged("isChecked");
          }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        void onPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        #endregion
    }
}
