using System;
using System.ComponentModel;

namespace SELNERIO.Common
{
    /// <summary>
    /// One data template of a trigger event with the rule's value for it. dataId is null until a
    /// value has been saved. Setting dataValue raises PropertyChanged, so a BindingList reports
    /// the edit.
    /// </summary>
    public class RuleUserDataDTO : INotifyPropertyChanged
    {
        private String _dataValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid? dataId { get; set; }
        public Int32 triggerTypeDataTemplateId { get; set; }
        public String dataName { get; set; }

        public String dataValue
        {
            get { return _dataValue; }
            set
            {
                if (_dataValue != value)
                {
                    _dataValue = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("dataValue"));
                    }
                }
            }
        }
    }
}
