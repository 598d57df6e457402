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
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RuleTriggerUserData")]
    public class RuleTriggerUserData : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new RuleTriggerUserData object.
        /// </summary>
        /// <param name="ruleTriggerDataId">Initial value of the ruleTriggerDataId property.</param>
        /// <param name="triggerTypeDataTemplateId">Initial value of the triggerTypeDataTemplateId property.</param>
        /// <param name="triggerId">Initial value of the triggerId property.</param>
        /// <param name="ruleId">Initial value of the ruleId property.</param>
        public static RuleTriggerUserData CreateRuleTriggerUserData(global::System.Guid ruleTriggerDataId, global::System.Int32 triggerTypeDataTemplateId, global::System.Guid triggerId, global::System.Guid ruleId)
        {
            RuleTriggerUserData ruleTriggerUserData = new RuleTriggerUserData();
            ruleTriggerUserData.ruleTriggerDataId = ruleTriggerDataId;
            ruleTriggerUserData.triggerTypeDataTemplateId = triggerTypeDataTemplateId;
            ruleTriggerUserData.triggerId = triggerId;
            ruleTriggerUserData.ruleId = ruleId;
            return ruleTriggerUserData;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ruleTriggerDataId
        {
            get
            {
                return _ruleTriggerDataId;
            }
            set
            {
                if (_ruleTriggerDataId != value)
                {
                    ReportPropertyChanging("ruleTriggerDataId");
                    _ruleTriggerDataId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ruleTriggerDataId");
                }
            }
        }
        private global::System.Guid _ruleTriggerDataId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 triggerTypeDataTemplateId
        {
            get
            {
                return _triggerTypeDataTemplateId;
            }
            set
            {
                ReportPropertyChanging("triggerTypeDataTemplateId");
                _triggerTypeDataTemplateId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("triggerTypeDataTemplateId");
            }
        }
        private global::System.Int32 _triggerTypeDataTemplateId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid triggerId
        {
            get
            {
                return _triggerId;
            }
            set
            {
                ReportPropertyChanging("triggerId");
                _triggerId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("triggerId");
            }
        }
        private global::System.Guid _triggerId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid ruleId
        {
            get
            {
                return _ruleId;
            }
            set
            {
                ReportPropertyChanging("ruleId");
                _ruleId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ruleId");
            }
        }
        private global::System.Guid _ruleId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String triggerData
        {
            get
            {
                return _triggerData;
            }
            set
            {
                ReportPropertyChanging("triggerData");
                _triggerData = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("triggerData");
            }
        }
        private global::System.String _triggerData;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerUserData_Rules", "Rules")]
        public Rules Rules
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleTriggerUserData_Rules", "Rules").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleTriggerUserData_Rules", "Rules").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Rules> RulesReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleTriggerUserData_Rules", "Rules");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Rules>("zwaveModel.FK_RuleTriggerUserData_Rules", "Rules", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerUserData_RuleTrigger", "RuleTrigger")]
        public RuleTrigger RuleTrigger
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTrigger>("zwaveModel.FK_RuleTriggerUserData_RuleTrigger", "RuleTrigger").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTrigger>("zwaveModel.FK_RuleTriggerUserData_RuleTrigger", "RuleTrigger").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<RuleTrigger> RuleTriggerReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTrigger>("zwaveModel.FK_RuleTriggerUserData_RuleTrigger", "RuleTrigger");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RuleTrigger>("zwaveModel.FK_RuleTriggerUserData_RuleTrigger", "RuleTrigger", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerDataTemplate")]
        public RuleTriggerDataTemplate RuleTriggerDataTemplate
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerDataTemplate").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerDataTemplate").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<RuleTriggerDataTemplate> RuleTriggerDataTemplateReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerDataTemplate");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RuleTriggerDataTemplate>("zwaveModel.FK_RuleTriggerUserData_RuleTriggerDataTemplate", "RuleTriggerDataTemplate", value);
                }
            }
        }

        #endregion
    }
}
