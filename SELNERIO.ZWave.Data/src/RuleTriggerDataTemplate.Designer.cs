using System;
using System.ComponentModel;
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
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RuleTriggerDataTemplate")]
    public class RuleTriggerDataTemplate : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new RuleTriggerDataTemplate object.
        /// </summary>
        /// <param name="triggerTypeDataTemplateId">Initial value of the triggerTypeDataTemplateId property.</param>
        /// <param name="dataName">Initial value of the dataName property.</param>
        /// <param name="dataDescription">Initial value of the dataDescription property.</param>
        /// <param name="dataType">Initial value of the dataType property.</param>
        public static RuleTriggerDataTemplate CreateRuleTriggerDataTemplate(global::System.Int32 triggerTypeDataTemplateId, global::System.String dataName, global::System.String dataDescription, global::System.String dataType)
        {
            RuleTriggerDataTemplate ruleTriggerDataTemplate = new RuleTriggerDataTemplate();
            ruleTriggerDataTemplate.triggerTypeDataTemplateId = triggerTypeDataTemplateId;
            ruleTriggerDataTemplate.dataName = dataName;
            ruleTriggerDataTemplate.dataDescription = dataDescription;
            ruleTriggerDataTemplate.dataType = dataType;
            return ruleTriggerDataTemplate;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 triggerTypeDataTemplateId
        {
            get
            {
                return _triggerTypeDataTemplateId;
            }
            set
            {
                if (_triggerTypeDataTemplateId != value)
                {
                    ReportPropertyChanging("triggerTypeDataTemplateId");
                    _triggerTypeDataTemplateId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("triggerTypeDataTemplateId");
                }
            }
        }
        private global::System.Int32 _triggerTypeDataTemplateId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String dataName
        {
            get
            {
                return _dataName;
            }
            set
            {
                ReportPropertyChanging("dataName");
                _dataName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("dataName");
            }
        }
        private global::System.String _dataName;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String dataDescription
        {
            get
            {
                return _dataDescription;
            }
            set
            {
                ReportPropertyChanging("dataDescription");
                _dataDescription = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("dataDescription");
            }
        }
        private global::System.String _dataDescription;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String dataType
        {
            get
            {
                return _dataType;
            }
            set
            {
                ReportPropertyChanging("dataType");
                _dataType = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("dataType");
            }
        }
        private global::System.String _dataType;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerUserData")]
        public EntityCollection<RuleTriggerUserData> RuleTriggerUserData
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RuleTriggerUserData>("zwaveModel.FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerUserData");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RuleTriggerUserData>("zwaveModel.FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerUserData", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate1")]
        public RuleTriggerDataTemplate RuleTriggerDataTemplate1
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate1").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate1").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<RuleTriggerDataTemplate> RuleTriggerDataTemplate1Reference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate1");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate1", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate")]
        public RuleTriggerDataTemplate RuleTriggerDataTemplate2
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<RuleTriggerDataTemplate> RuleTriggerDataTemplate2Reference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RuleTriggerDataTemplate", "RuleTriggerDataTemplate", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RT_EventDataTemplates")]
        public EntityCollection<EventDataTemplate> RT_EventDataTemplates
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RT_EventDataTemplates");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventDataTemplate>("zwaveModel.FK_RuleTriggerDataTemplate_RT_EventDataTemplates", "RT_EventDataTemplates", value);
                }
            }
        }

        #endregion
    }
}
