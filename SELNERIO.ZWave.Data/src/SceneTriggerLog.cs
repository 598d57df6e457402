/*
 * Defines the SceneTriggerLog entity, one logged trigger of a scene with required sceneId and
 * recordCreateDate and optional scheduled time, actual trigger time, status text and success flag.
 * It is tied to a Scene through the FK_SceneTriggerLog_Scene association, exposed both as the
 * Scene object and as its EntityReference. Every scalar setter runs the same sequence of partial
 * Changing hook, tracker notification, SetValidValue, tracker notification and partial Changed
 * hook; only the sceneLogId key setter first checks whether the value differs.
 */
using System;
using System.ComponentModel;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="SceneTriggerLog")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class SceneTriggerLog : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SceneTriggerLog object.
        /// </summary>
        /// <param name="sceneLogId">Initial value of the sceneLogId property.</param>
        /// <param name="sceneId">Initial value of the sceneId property.</param>
        /// <param name="recordCreateDate">Initial value of the recordCreateDate property.</param>
        public static SceneTriggerLog CreateSceneTriggerLog(global::System.Guid sceneLogId, global::System.Guid sceneId, global::System.DateTime recordCreateDate)
        {
            // Sets only the three required values; the nullable dates, status and success stay
            // null. recordCreateDate is stored as passed and not filled in with the current time.
            // The object is not attached to any context.
            SceneTriggerLog sceneTriggerLog = new SceneTriggerLog();
            sceneTriggerLog.sceneLogId = sceneLogId;
            sceneTriggerLog.sceneId = sceneId;
            sceneTriggerLog.recordCreateDate = recordCreateDate;
            return sceneTriggerLog;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid sceneLogId
        {
            get
            {
                return _sceneLogId;
            }
            set
            {
                // The key setter alone skips notifications for an unchanged value; a different key
                // on a tracked entity is refused by the change tracker.
                if (_sceneLogId != value)
                {
                    OnsceneLogIdChanging(value);
                    ReportPropertyChanging("sceneLogId");
                    // SetValidValue returns a Guid unchanged.
                    _sceneLogId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("sceneLogId");
                    OnsceneLogIdChanged();
                }
            }
        }
        private global::System.Guid _sceneLogId;
        partial void OnsceneLogIdChanging(global::System.Guid value);
        partial void OnsceneLogIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid sceneId
        {
            get
            {
                return _sceneId;
            }
            set
            {
                // The setter stores any Guid without checking that a matching Scene exists.
                OnsceneIdChanging(value);
                ReportPropertyChanging("sceneId");
                _sceneId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("sceneId");
                OnsceneIdChanged();
            }
        }
        private global::System.Guid _sceneId;
        partial void OnsceneIdChanging(global::System.Guid value);
        partial void OnsceneIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.DateTime? scheduledTriggerDate
        {
            get
            {
                return _scheduledTriggerDate;
            }
            set
            {
                // A nullable date: null passes SetValidValue unchanged, and nothing here requires
                // it to be set or compares it with triggerDate.
                OnscheduledTriggerDateChanging(value);
                ReportPropertyChanging("scheduledTriggerDate");
                _scheduledTriggerDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("scheduledTriggerDate");
                OnscheduledTriggerDateChanged();
            }
        }
        private global::System.DateTime? _scheduledTriggerDate;
        partial void OnscheduledTriggerDateChanging(global::System.DateTime? value);
        partial void OnscheduledTriggerDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.DateTime? triggerDate
        {
            get
            {
                return _triggerDate;
            }
            set
            {
                // Also nullable and independent of scheduledTriggerDate; either can be set without
                // the other.
                OntriggerDateChanging(value);
                ReportPropertyChanging("triggerDate");
                _triggerDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("triggerDate");
                OntriggerDateChanged();
            }
        }
        private global::System.DateTime? _triggerDate;
        partial void OntriggerDateChanging(global::System.DateTime? value);
        partial void OntriggerDateChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String triggerStatus
        {
            get
            {
                return _triggerStatus;
            }
            set
            {
                OntriggerStatusChanging(value);
                ReportPropertyChanging("triggerStatus");
                // Passing true lets SetValidValue accept null, so a row can have no status text;
                // no length or value check is made here.
                _triggerStatus = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("triggerStatus");
                OntriggerStatusChanged();
            }
        }
        private global::System.String _triggerStatus;
        partial void OntriggerStatusChanging(global::System.String value);
        partial void OntriggerStatusChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Boolean? success
        {
            get
            {
                return _success;
            }
            set
            {
                // Three possible states, null, true and false; this class gives none of them a
                // special meaning.
                OnsuccessChanging(value);
                ReportPropertyChanging("success");
                _success = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("success");
                OnsuccessChanged();
            }
        }
        private global::System.Boolean? _success;
        partial void OnsuccessChanging(global::System.Boolean? value);
        partial void OnsuccessChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime recordCreateDate
        {
            get
            {
                return _recordCreateDate;
            }
            set
            {
                // Non-nullable, so an instance built with new instead of the factory holds
                // default(DateTime) here until it is assigned.
                OnrecordCreateDateChanging(value);
                ReportPropertyChanging("recordCreateDate");
                _recordCreateDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("recordCreateDate");
                OnrecordCreateDateChanged();
            }
        }
        private global::System.DateTime _recordCreateDate;
        partial void OnrecordCreateDateChanging(global::System.DateTime value);
        partial void OnrecordCreateDateChanged();
    
        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_SceneTriggerLog_Scene", "Scene")]
        public Scene Scene
        {
            get
            {
                // The parent Scene, or null when none is attached or loaded on the reference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Scene>("zwaveModel.FK_SceneTriggerLog_Scene", "Scene").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Scene>("zwaveModel.FK_SceneTriggerLog_Scene", "Scene").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Scene> SceneReference
        {
            get
            {
                // Same EntityReference the Scene property reads, so Load on it fills Scene.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Scene>("zwaveModel.FK_SceneTriggerLog_Scene", "Scene");
            }
            set
            {
                // Null is ignored, so a serializer that sets this to null leaves the existing
                // reference in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Scene>("zwaveModel.FK_SceneTriggerLog_Scene", "Scene", value);
                }
            }
        }

        #endregion
    }
}
