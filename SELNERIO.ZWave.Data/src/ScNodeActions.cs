/*
 * Defines the ScNodeActions entity, a single action row with start and end values, a millisecond
 * span, a start delay and two flags, joined to a SceneNodes row through the
 * FK_ScNodeActions_SceneNodes association. Each scalar setter calls a partial Changing hook, then
 * reports the change to the Entity Framework change tracker, stores the value through
 * StructuralObject.SetValidValue, reports again and calls a partial Changed hook. Rows are read by
 * SceneNodes.toList, which copies them into NodeActionDTO objects, and edited by
 * SceneNodes.saveNodeAction, which looks one up by nodeActionId. The IsReference data contract
 * lets a SceneNodes and its actions point at each other in serialized output without looping.
 */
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
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="ScNodeActions")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class ScNodeActions : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ScNodeActions object.
        /// </summary>
        /// <param name="nodeActionId">Initial value of the nodeActionId property.</param>
        /// <param name="sceneDeviceId">Initial value of the sceneDeviceId property.</param>
        /// <param name="propertyName">Initial value of the propertyName property.</param>
        /// <param name="startValue">Initial value of the startValue property.</param>
        /// <param name="endValue">Initial value of the endValue property.</param>
        /// <param name="millisecondTimeSpan">Initial value of the millisecondTimeSpan property.</param>
        /// <param name="setStartValue">Initial value of the setStartValue property.</param>
        /// <param name="startDelay">Initial value of the startDelay property.</param>
        /// <param name="abortIfDifferent">Initial value of the abortIfDifferent property.</param>
        public static ScNodeActions CreateScNodeActions(global::System.Guid nodeActionId, global::System.Guid sceneDeviceId, global::System.String propertyName, global::System.Int32 startValue, global::System.Int32 endValue, global::System.Int32 millisecondTimeSpan, global::System.Boolean setStartValue, global::System.Int32 startDelay, global::System.Boolean abortIfDifferent)
        {
            // Values go through the public setters, so each one passes SetValidValue and the
            // partial hooks; a null propertyName throws here because that setter rejects null. The
            // returned object belongs to no context, so SaveChanges writes it only after the
            // caller adds it to one.
            ScNodeActions scNodeActions = new ScNodeActions();
            scNodeActions.nodeActionId = nodeActionId;
            scNodeActions.sceneDeviceId = sceneDeviceId;
            scNodeActions.propertyName = propertyName;
            scNodeActions.startValue = startValue;
            scNodeActions.endValue = endValue;
            scNodeActions.millisecondTimeSpan = millisecondTimeSpan;
            scNodeActions.setStartValue = setStartValue;
            scNodeActions.startDelay = startDelay;
            scNodeActions.abortIfDifferent = abortIfDifferent;
            return scNodeActions;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid nodeActionId
        {
            get
            {
                return _nodeActionId;
            }
            set
            {
                // Only the key setter compares first, so assigning the current key again raises no
                // notifications. A different value on an entity the context already tracks is
                // rejected by the tracker, because key members cannot change once attached.
                if (_nodeActionId != value)
                {
                    // Order matters: the Changing hook sees the new value while the field still
                    // holds the old one, and ReportPropertyChanging must come before the
                    // assignment so the tracker can record the original value.
                    OnnodeActionIdChanging(value);
                    ReportPropertyChanging("nodeActionId");
                    // For a Guid, SetValidValue returns the value unchanged; only the string
                    // overloads check for null.
                    _nodeActionId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("nodeActionId");
                    OnnodeActionIdChanged();
                }
            }
        }
        private global::System.Guid _nodeActionId;
        /// <summary>
        /// A partial method with no implementing part is removed along with every call to it, so
        /// these hooks cost nothing unless another part of the class defines them.
        /// </summary>
        partial void OnnodeActionIdChanging(global::System.Guid value);
        partial void OnnodeActionIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid sceneDeviceId
        {
            get
            {
                return _sceneDeviceId;
            }
            set
            {
                // Non-key setters have no equality check, so assigning the same value still raises
                // both change notifications.
                OnsceneDeviceIdChanging(value);
                ReportPropertyChanging("sceneDeviceId");
                _sceneDeviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("sceneDeviceId");
                OnsceneDeviceIdChanged();
            }
        }
        private global::System.Guid _sceneDeviceId;
        partial void OnsceneDeviceIdChanging(global::System.Guid value);
        partial void OnsceneDeviceIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.String propertyName
        {
            get
            {
                return _propertyName;
            }
            set
            {
                OnpropertyNameChanging(value);
                ReportPropertyChanging("propertyName");
                // Passing false makes SetValidValue throw a ConstraintException for null, matching
                // IsNullable=false; an empty string is accepted. saveNodeAction never changes this
                // field.
                _propertyName = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("propertyName");
                OnpropertyNameChanged();
            }
        }
        private global::System.String _propertyName;
        partial void OnpropertyNameChanging(global::System.String value);
        partial void OnpropertyNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 startValue
        {
            get
            {
                return _startValue;
            }
            set
            {
                // Int32 values pass SetValidValue with no range check, so a negative start value
                // is stored as given. saveNodeAction overwrites this field.
                OnstartValueChanging(value);
                ReportPropertyChanging("startValue");
                _startValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("startValue");
                OnstartValueChanged();
            }
        }
        private global::System.Int32 _startValue;
        partial void OnstartValueChanging(global::System.Int32 value);
        partial void OnstartValueChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 endValue
        {
            get
            {
                return _endValue;
            }
            set
            {
                // saveNodeAction does not touch this field, so after creation it changes only
                // through a direct assignment.
                OnendValueChanging(value);
                ReportPropertyChanging("endValue");
                _endValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("endValue");
                OnendValueChanged();
            }
        }
        private global::System.Int32 _endValue;
        partial void OnendValueChanging(global::System.Int32 value);
        partial void OnendValueChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 millisecondTimeSpan
        {
            get
            {
                return _millisecondTimeSpan;
            }
            set
            {
                // saveNodeAction stores its rampDelay argument here, and toList copies it to
                // milliSecondTimeSpan. For example, rampDelay 500 is read back as 500.
                OnmillisecondTimeSpanChanging(value);
                ReportPropertyChanging("millisecondTimeSpan");
                _millisecondTimeSpan = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("millisecondTimeSpan");
                OnmillisecondTimeSpanChanged();
            }
        }
        private global::System.Int32 _millisecondTimeSpan;
        partial void OnmillisecondTimeSpanChanging(global::System.Int32 value);
        partial void OnmillisecondTimeSpanChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean setStartValue
        {
            get
            {
                return _setStartValue;
            }
            set
            {
                // A plain flag with no link to startValue in this class; saveNodeAction sets both
                // in the same call.
                OnsetStartValueChanging(value);
                ReportPropertyChanging("setStartValue");
                _setStartValue = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("setStartValue");
                OnsetStartValueChanged();
            }
        }
        private global::System.Boolean _setStartValue;
        partial void OnsetStartValueChanging(global::System.Boolean value);
        partial void OnsetStartValueChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 startDelay
        {
            get
            {
                return _startDelay;
            }
            set
            {
                // Like the other integers, this is not checked against the span or the values, so
                // any Int32 is stored.
                OnstartDelayChanging(value);
                ReportPropertyChanging("startDelay");
                _startDelay = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("startDelay");
                OnstartDelayChanged();
            }
        }
        private global::System.Int32 _startDelay;
        partial void OnstartDelayChanging(global::System.Int32 value);
        partial void OnstartDelayChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean abortIfDifferent
        {
            get
            {
                return _abortIfDifferent;
            }
            set
            {
                // Written by saveNodeAction and copied one-for-one into
                // NodeActionDTO.abortIfDifferent by toList.
                OnabortIfDifferentChanging(value);
                ReportPropertyChanging("abortIfDifferent");
                _abortIfDifferent = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("abortIfDifferent");
                OnabortIfDifferentChanged();
            }
        }
        private global::System.Boolean _abortIfDifferent;
        partial void OnabortIfDifferentChanging(global::System.Boolean value);
        partial void OnabortIfDifferentChanged();
    
        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_ScNodeActions_SceneNodes", "SceneNodes")]
        public SceneNodes SceneNodes
        {
            get
            {
                // Value is the SceneNodes entity currently attached on the reference, or null when
                // none is attached or loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SceneNodes>("zwaveModel.FK_ScNodeActions_SceneNodes", "SceneNodes").Value;
            }
            // Setting Value replaces the relationship for this action, and assigning null removes
            // it.
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SceneNodes>("zwaveModel.FK_ScNodeActions_SceneNodes", "SceneNodes").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<SceneNodes> SceneNodesReference
        {
            get
            {
                // Returns the same EntityReference the SceneNodes property reads through, so
                // calling Load on it fills that property.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<SceneNodes>("zwaveModel.FK_ScNodeActions_SceneNodes", "SceneNodes");
            }
            set
            {
                // A null is ignored, so a serializer that sets this to null leaves the existing
                // reference in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<SceneNodes>("zwaveModel.FK_ScNodeActions_SceneNodes", "SceneNodes", value);
                }
            }
        }

        #endregion
    }
}
