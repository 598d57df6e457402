using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace SELNERIO.ZWave.Data
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContract(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RuleTriggerTypeEvents")]
    public class RuleTriggerTypeEvents : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new RuleTriggerTypeEvents object.
        /// </summary>
        /// <param name="ruleTriggerTypeEventId">Initial value of the ruleTriggerTypeEventId property.</param>
        /// <param name="eventName">Initial value of the eventName property.</param>
        public static RuleTriggerTypeEvents CreateRuleTriggerTypeEvents(global::System.Int32 ruleTriggerTypeEventId, global::System.String eventName)
        {
            RuleTriggerTypeEvents ruleTriggerTypeEvents = new RuleTriggerTypeEvents();
            ruleTriggerTypeEvents.ruleTriggerTypeEventId = ruleTriggerTypeEventId;
            ruleTriggerTypeEvents.eventName = eventName;
            return ruleTriggerTypeEvents;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 ruleTriggerTypeEventId
        {
            get
            {
                return _ruleTriggerTypeEventId;
            }
            set
            {
                if (_ruleTriggerTypeEventId != value)
                {
                    ReportPropertyChanging("ruleTriggerTypeEventId");
                    _ruleTriggerTypeEventId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ruleTriggerTypeEventId");
                }
            }
        }
        private global::System.Int32 _ruleTriggerTypeEventId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String eventName
        {
            get
            {
                return _eventName;
            }
            set
            {
                ReportPropertyChanging("eventName");
                _eventName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("eventName");
            }
        }
        private global::System.String _eventName;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTrigger")]
        public EntityCollection<RuleTrigger> RuleTrigger
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RuleTrigger>("zwaveModel.FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTrigger");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RuleTrigger>("zwaveModel.FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTrigger", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RT_EventDataTemplates")]
        public EntityCollection<EventDataTemplate> RT_EventDataTemplates
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventDataTemplate>("zwaveModel.FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RT_EventDataTemplates");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventDataTemplate>("zwaveModel.FK_RuleTriggerTypeEvents_RT_EventDataTemplates", "RT_EventDataTemplates", value);
                }
            }
        }

        #endregion
    }
}
