/*
 * Stores alerts as entity rows and offers static helpers to write and read them. createAlert
 * builds a new row dated with local time and saves it. getUnreadAlerts and hasUnreadAlerts query
 * rows whose read flag is false, and markRead sets that flag by id. Each helper opens and disposes
 * its own context, so an entity tracked in one call is not tracked in another. The property
 * setters pair the partial Changing/Changed hooks with
 * ReportPropertyChanging/ReportPropertyChanged, so the framework's change tracking sees each
 * assignment.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    [EdmEntityType(NamespaceName = "zwaveModel", Name = "Alert")]
    [Serializable]
    [DataContract(IsReference = true)]
    public partial class Alert: EntityObject
    {
        /// <summary>
        /// Backing field for the entity key; a new Alert holds Guid.Empty here until a value is
        /// assigned.
        /// </summary>
        private Guid _alertId;

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public Guid alertId
        {
            get { return _alertId; }
            set
            {
                // Only this setter skips notification when the value is unchanged; the other
                // setters report a change on every assignment, equal or not.
                if (_alertId != value)
                {
                    OnalertIdChanging(value);
                    ReportPropertyChanging("alertId");
                    _alertId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("alertId");
                    OnalertIdChanged();
                }
            }
        }

        /// <summary>
        /// The numeric value of each member is what gets stored as severity, so Warn is saved as 1.
        /// </summary>
        public enum AlertType
        {
            Warn = 1
        }

        public static void createAlert(string message, AlertType alertType)
        {
            // Casts the enum to its number, so AlertType.Warn becomes severity 1.
            createAlert(message, (int)alertType);
        }

        public static void createAlert(string message, int severity)
        {
            // Any exception is caught and the method returns normally, so callers get no sign of
            // whether the row was written.
            try
            {
                using (var context = Context.getContext())
                {
                    var alert = new Alert();
                    // Local time, not UTC, is recorded.
                    alert.alertDate = DateTime.Now;
                    alert.alertId = Guid.NewGuid();
                    // read is not set here, so a new alert starts unread with the default false.
                    alert.sceneMessage = message;
                    alert.severity = severity;
                    // Queues the insert; nothing reaches the database until SaveChanges on the
                    // next line.
                    context.AddToAlerts(alert);
                    context.SaveChanges();
                }
            }
            catch (Exception e)
            {
                
            }
        }
        public static List<AlertDto> getUnreadAlerts()
        {
            try
            {
                using (var context = Context.getContext())
                {
                    // The filter and the projection run as one query, and ToList runs it before
                    // the context is disposed; no match gives an empty list.
                    return context.Alerts.Where(a => a.read == false).Select(a => new AlertDto()
                    {
                        read = a.read,
                        alertId = a.alertId,
                        message = a.sceneMessage,
                        alertDate = a.alertDate,
                        severity = a.severity
                    }).ToList();
                }
            }
            catch (Exception e)
            {
                // Null means the query failed, which differs from an empty list, which means there
                // are no unread alerts.
                return null;
            }
        }

        public static bool hasUnreadAlerts()
        {
            try
            {
                using (var context = Context.getContext())
                {
                    // Loads every unread row and then counts them in memory.
                    var result = context.Alerts.Where(a => a.read == false).ToList();
                    return result.Count > 0;
                }
            }
            catch (Exception ex)
            {
                // A failure reads the same as having no unread alerts.
                return false;
            }
        }

        public static void markRead(Guid guid)
        {
            try
            {
                using (var context = Context.getContext())
                {
                    // An unknown id gives null, and the method then does nothing.
                    var alert = context.Alerts.Where(a => a.alertId == guid).FirstOrDefault();
                    if (alert != null)
                    {
                        // Marking an alert that is already read still saves; errors from the
                        // lookup or the save end in the empty catch below.
                        alert.read = true;
                        context.SaveChanges();
                    }
                }
            }
            catch
            {
            }
        }

        private string _sceneMessage;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string sceneMessage
        {
            get { return _sceneMessage; }
            set
            {
                OnsceneMessageChanging(value);
                ReportPropertyChanging("sceneMessage");
                // The false argument marks the column as not nullable, so assigning null is
                // rejected with an exception rather than stored.
                _sceneMessage = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("sceneMessage");
                OnsceneMessageChanged();
            }
        }

        private int _severity;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int severity
        {
            get { return _severity; }
            set
            {
                OnseverityChanging(value);
                ReportPropertyChanging("severity");
                _severity = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("severity");
                OnseverityChanged();
            }
        }

        private DateTime _alertDate;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public DateTime alertDate
        {
            get { return _alertDate; }
            set
            {
                OnalertDateChanging(value);
                ReportPropertyChanging("alertDate");
                _alertDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("alertDate");
                OnalertDateChanged();
            }
        }

        /// <summary>
        /// Defaults to false, which is what makes a freshly created alert count as unread.
        /// </summary>
        private bool _read;
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public bool read
        {
            get { return _read; }
            set
            {
                OnreadChanging(value);
                ReportPropertyChanging("read");
                _read = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("read");
                OnreadChanged();
            }
        }

        /// <summary>
        /// Create a new Alert object.
        /// </summary>
        /// <param name="alertId">Initial value of the alertId property.</param>
        /// <param name="sceneMessage">Initial value of the sceneMessage property.</param>
        /// <param name="severity">Initial value of the severity property.</param>
        /// <param name="alertDate">Initial value of the alertDate property.</param>
        /// <param name="read">Initial value of the read property.</param>
        public static Alert CreateAlert(global::System.Guid alertId, global::System.String sceneMessage, global::System.Int32 severity, global::System.DateTime alertDate, global::System.Boolean read)
        {
            // Builds a detached entity only; unlike createAlert it opens no context and saves
            // nothing, so the caller must add it to a context.
            Alert alert = new Alert();
            alert.alertId = alertId;
            alert.sceneMessage = sceneMessage;
            alert.severity = severity;
            alert.alertDate = alertDate;
            alert.read = read;
            return alert;
        }
        #region Partial Methods
    
        /// <summary>
        /// Partial methods that are never implemented are dropped together with every call to them,
        /// so these hooks do nothing unless another part of this partial class defines them.
        /// </summary>
        partial void OnalertIdChanging(Guid value);
        partial void OnalertIdChanged();
        partial void OnsceneMessageChanging(global::System.String value);
        partial void OnsceneMessageChanged();
        partial void OnseverityChanging(global::System.Int32 value);
        partial void OnseverityChanged();
        partial void OnalertDateChanging(global::System.DateTime value);
        partial void OnalertDateChanged();
        partial void OnreadChanging(global::System.Boolean value);
        partial void OnreadChanged();
        #endregion
    }
}
