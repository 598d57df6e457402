/*
 * Defines the SceneNodes entity, one node entry in a scene with its order, command type,
 * no-command flag and optional device id, URI and metadata, plus static data-access methods. Each
 * row belongs to a Scene through FK_SceneNodes_Scene and owns a collection of ScNodeActions
 * through FK_ScNodeActions_SceneNodes. Each static method opens its own context from
 * Context.getContext, queries, saves if needed and disposes the context before returning.
 * getSceneDevices hands a deferred query to toList, which runs it ordered by nodeOrder and
 * projects each row and its actions into DTOs. fixScenes fills missing deviceId values from
 * ZWaveDevices by matching nodeId, and saveNodeAction and setNoCommand update a single row by key,
 * doing nothing when it is missing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SELNERIO.Common;

namespace SELNERIO.ZWave.Data
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="SceneNodes")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public partial class SceneNodes : EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SceneNodes object.
        /// </summary>
        /// <param name="sceneDeviceId">Initial value of the sceneDeviceId property.</param>
        /// <param name="sceneId">Initial value of the sceneId property.</param>
        /// <param name="nodeId">Initial value of the nodeId property.</param>
        /// <param name="nodeOrder">Initial value of the nodeOrder property.</param>
        /// <param name="commandType">Initial value of the commandType property.</param>
        /// <param name="noCommand">Initial value of the noCommand property.</param>
        public static SceneNodes CreateSceneNodes(global::System.Guid sceneDeviceId, global::System.Guid sceneId, global::System.Int32 nodeId, global::System.Int32 nodeOrder, global::System.Int32 commandType, global::System.Boolean noCommand)
        {
            // Only the non-nullable columns are set here; deviceId, currentUri and metaData stay
            // null until assigned.
            SceneNodes sceneNodes = new SceneNodes();
            sceneNodes.sceneDeviceId = sceneDeviceId;
            sceneNodes.sceneId = sceneId;
            sceneNodes.nodeId = nodeId;
            sceneNodes.nodeOrder = nodeOrder;
            sceneNodes.commandType = commandType;
            sceneNodes.noCommand = noCommand;
            return sceneNodes;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Guid sceneDeviceId
        {
            get
            {
                return _sceneDeviceId;
            }
            set
            {
                // As the key, this is the only setter that skips notifications when the value is
                // unchanged; changing it on a tracked entity is refused by the change tracker.
                if (_sceneDeviceId != value)
                {
                    OnsceneDeviceIdChanging(value);
                    ReportPropertyChanging("sceneDeviceId");
                    _sceneDeviceId = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("sceneDeviceId");
                    OnsceneDeviceIdChanged();
                }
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
        public global::System.Guid sceneId
        {
            get
            {
                return _sceneId;
            }
            set
            {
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
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 nodeId
        {
            get
            {
                return _nodeId;
            }
            set
            {
                OnnodeIdChanging(value);
                ReportPropertyChanging("nodeId");
                // fixScenes joins on this value against ZWaveDevices.nodeId to find the device
                // whose id it copies into deviceId.
                _nodeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("nodeId");
                OnnodeIdChanged();
            }
        }
        private global::System.Int32 _nodeId;
        partial void OnnodeIdChanging(global::System.Int32 value);
        partial void OnnodeIdChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMemberAttribute()]
        public global::System.Guid? deviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                // Nullable; rows where this is still null are the ones fixScenes looks for. Null
                // passes SetValidValue unchanged.
                OndeviceIdChanging(value);
                ReportPropertyChanging("deviceId");
                _deviceId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("deviceId");
                OndeviceIdChanged();
            }
        }
        private global::System.Guid? _deviceId;
        partial void OndeviceIdChanging(global::System.Guid? value);
        partial void OndeviceIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String currentUri
        {
            get
            {
                return _currentUri;
            }
            set
            {
                OncurrentUriChanging(value);
                ReportPropertyChanging("currentUri");
                // Passing true lets SetValidValue accept null, matching IsNullable=true; toList
                // copies this into the DTO's uri field.
                _currentUri = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("currentUri");
                OncurrentUriChanged();
            }
        }
        private global::System.String _currentUri;
        partial void OncurrentUriChanging(global::System.String value);
        partial void OncurrentUriChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.String metaData
        {
            get
            {
                return _metaData;
            }
            set
            {
                OnmetaDataChanging(value);
                ReportPropertyChanging("metaData");
                _metaData = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("metaData");
                OnmetaDataChanged();
            }
        }
        private global::System.String _metaData;
        partial void OnmetaDataChanging(global::System.String value);
        partial void OnmetaDataChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 nodeOrder
        {
            get
            {
                return _nodeOrder;
            }
            set
            {
                OnnodeOrderChanging(value);
                ReportPropertyChanging("nodeOrder");
                // toList sorts ascending on this value; rows with equal nodeOrder come back in no
                // defined order relative to each other.
                _nodeOrder = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("nodeOrder");
                OnnodeOrderChanged();
            }
        }
        private global::System.Int32 _nodeOrder;
        partial void OnnodeOrderChanging(global::System.Int32 value);
        partial void OnnodeOrderChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Int32 commandType
        {
            get
            {
                return _commandType;
            }
            set
            {
                OncommandTypeChanging(value);
                ReportPropertyChanging("commandType");
                // Stored and returned as a raw Int32; toList copies it into commandTypeRaw without
                // any conversion.
                _commandType = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("commandType");
                OncommandTypeChanged();
            }
        }
        private global::System.Int32 _commandType;
        partial void OncommandTypeChanging(global::System.Int32 value);
        partial void OncommandTypeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.Boolean noCommand
        {
            get
            {
                return _noCommand;
            }
            set
            {
                OnnoCommandChanging(value);
                ReportPropertyChanging("noCommand");
                // setNoCommand writes this field on its own and saves at once.
                _noCommand = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("noCommand");
                OnnoCommandChanged();
            }
        }
        private global::System.Boolean _noCommand;
        partial void OnnoCommandChanging(global::System.Boolean value);
        partial void OnnoCommandChanged();
    
        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_SceneNodes_Scene", "Scene")]
        public Scene Scene
        {
            get
            {
                // The parent Scene, or null when none is attached or loaded on the reference.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Scene>("zwaveModel.FK_SceneNodes_Scene", "Scene").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Scene>("zwaveModel.FK_SceneNodes_Scene", "Scene").Value = value;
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
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Scene>("zwaveModel.FK_SceneNodes_Scene", "Scene");
            }
            set
            {
                // Null is ignored, leaving the current reference as it is.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Scene>("zwaveModel.FK_SceneNodes_Scene", "Scene", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_ScNodeActions_SceneNodes", "ScNodeActions")]
        public EntityCollection<ScNodeActions> ScNodeActions
        {
            get
            {
                // GetRelatedCollection hands back the collection kept by the relationship manager;
                // it is empty until actions are loaded or added.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ScNodeActions>("zwaveModel.FK_ScNodeActions_SceneNodes", "ScNodeActions");
            }
            set
            {
                // Null is ignored, so the existing collection stays in place.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ScNodeActions>("zwaveModel.FK_ScNodeActions_SceneNodes", "ScNodeActions", value);
                }
            }
        }

        #endregion


        /// <summary>
        /// Returns the nodes of one scene ordered by nodeOrder, each with its actions, or an empty
        /// list when none match. For example, rows with nodeOrder 2, 0 and 1 come back as 0, 1, 2.
        /// toList must run the query inside the using block, since the context is disposed on
        /// return.
        /// </summary>
        public static List<SceneDeviceDTO> getSceneDevices(Guid sceneId)
        {
            using (var ctx = Context.getContext())
            {
                // Builds a deferred query; nothing is sent to the database until toList calls
                // ToList.
                var sceneNodes = from sd in ctx.SceneNodes where sd.sceneId == sceneId select sd;
                return toList(sceneNodes);
            }
        }


        /// <summary>
        /// this should only be run once on existing databases.
        /// this keeps the scene data inline with the device data
        /// </summary>
        public static void fixScenes()
        {
            // Meant to be run once on existing data: it sets deviceId on every scene node that
            // lacks one from the device with the same nodeId. The inner join leaves nodes with no
            // matching device at null, and nodes that already have a deviceId are filtered out. If
            // two devices share a nodeId, one node appears twice and the later pair's deviceId is
            // the one kept.
            using (var ctx = Context.getContext())
            {
                var scenes = from r in ctx.SceneNodes
                             join z in ctx.ZWaveDevices on r.nodeId equals z.nodeId
                             where r.deviceId == null
                             select new { scene = r, device = z };
                // Enumerating runs the query; each scene node comes back tracked by ctx, so the
                // assignments below are picked up as changes.
                foreach (var sc in scenes)
                {
                    sc.scene.deviceId = sc.device.deviceId;
                }
                // One SaveChanges writes every backfilled row together after the loop.
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Runs the query through ToList, so callers receive materialized DTOs rather than a query
        /// tied to the open context. The sort and both projections are translated for the database,
        /// and actions are returned in no set order.
        /// </summary>
        static List<SceneDeviceDTO> toList(IQueryable<SceneNodes> sceneNodes)
        {
            return
                 sceneNodes.OrderBy(sd => sd.nodeOrder)
                 .Select(sd => new SceneDeviceDTO()
                 {
                     sceneDeviceId = sd.sceneDeviceId,
                     nodeId = sd.nodeId,
                     deviceId = sd.deviceId,
                     uri = sd.currentUri,
                     metaData = sd.metaData,
                     commandOrder = sd.nodeOrder,
                     commandTypeRaw = sd.commandType,
                     noCommand = sd.noCommand,
                     actions = sd.ScNodeActions.Select(a => new NodeActionDTO
                     {
                         startValue = a.startValue,
                         endValue = a.endValue,
                         milliSecondTimeSpan = a.millisecondTimeSpan,
                         propertyName = a.propertyName,
                         setStartValue = a.setStartValue,
                         startDelay = a.startDelay,
                         nodeActionId = a.nodeActionId,
                         abortIfDifferent = a.abortIfDifferent
                     })
                 }).ToList();

        }
        /// <summary>
        /// Updates the timing and flags of one action found by nodeActionId, storing rampDelay into
        /// millisecondTimeSpan; endValue and propertyName are not changed. When no row has that id,
        /// nothing is written and no error is raised.
        /// </summary>
        public static void saveNodeAction(Guid sceneNodeActionId, bool setStartValue, int startValue, int startDelay, int rampDelay, bool abortIfDifferent)
        {
            using (var ctx = Context.getContext())
            {
                // nodeActionId is the key, so at most one row matches and FirstOrDefault yields it
                // or null.
                var action = (from s in ctx.ScNodeActions where s.nodeActionId == sceneNodeActionId select s).FirstOrDefault();
                if (action != null)
                {
                    action.millisecondTimeSpan = rampDelay;
                    action.setStartValue = setStartValue;
                    action.startValue = startValue;
                    action.startDelay = startDelay;
                    action.abortIfDifferent = abortIfDifferent;
                    // Saved only when the action was found, so a missing id leaves the database
                    // untouched.
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Sets noCommand on the scene node found by its sceneDeviceId key; if none matches, the
        /// method returns without saving or signaling.
        /// </summary>
        public static void setNoCommand(Guid sceneId, Guid sceneDeviceId, bool noCommand)
        {
            using (var ctx = Context.getContext())
            {
                var sceneNode = (from n in ctx.SceneNodes where n.sceneDeviceId == sceneDeviceId select n).FirstOrDefault();
                if (sceneNode != null)
                {
                    sceneNode.noCommand = noCommand;
                    ctx.SaveChanges();
                }
            }
        }
    }

        #endregion
}
