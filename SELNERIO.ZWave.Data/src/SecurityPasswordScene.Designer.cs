namespace SELNERIO.ZWave.Data
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Serializable()]
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="SecurityPasswordScene")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public partial class SecurityPasswordScene : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new SecurityPasswordScene object.
        /// </summary>
        /// <param name="id">Initial value of the id property.</param>
        /// <param name="passwordId">Initial value of the passwordId property.</param>
        /// <param name="sceneId">Initial value of the sceneId property.</param>
        /// <param name="view">Initial value of the view property.</param>
        public static SecurityPasswordScene CreateSecurityPasswordScene(global::System.Guid id, global::System.Guid passwordId, global::System.Guid sceneId, global::System.Boolean view)
        {
            SecurityPasswordScene securityPasswordScene = new SecurityPasswordScene();
            securityPasswordScene.id = id;
            securityPasswordScene.passwordId = passwordId;
            securityPasswordScene.sceneId = sceneId;
            securityPasswordScene.view = view;
            return securityPasswordScene;
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    OnidChanging(value);
                    ReportPropertyChanging("id");
                    _id = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("id");
                    OnidChanged();
                }
            }
        }
        private global::System.Guid _id;
        partial void OnidChanging(global::System.Guid value);
        partial void OnidChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid passwordId
        {
            get
            {
                return _passwordId;
            }
            set
            {
                OnpasswordIdChanging(value);
                ReportPropertyChanging("passwordId");
                _passwordId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("passwordId");
                OnpasswordIdChanged();
            }
        }
        private global::System.Guid _passwordId;
        partial void OnpasswordIdChanging(global::System.Guid value);
        partial void OnpasswordIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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
                _sceneId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean view
        {
            get
            {
                return _view;
            }
            set
            {
                OnviewChanging(value);
                ReportPropertyChanging("view");
                _view = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("view");
                OnviewChanged();
            }
        }
        private global::System.Boolean _view;
        partial void OnviewChanging(global::System.Boolean value);
        partial void OnviewChanged();

        #endregion

    
        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_SecurityPasswordScenes_Scene", "Scene")]
        public global::SELNERIO.ZWave.Data.Scene Scene
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::SELNERIO.ZWave.Data.Scene>("zwaveModel.FK_SecurityPasswordScenes_Scene", "Scene").Value;
            }
            set
            {
                ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::SELNERIO.ZWave.Data.Scene>("zwaveModel.FK_SecurityPasswordScenes_Scene", "Scene").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityReference<global::SELNERIO.ZWave.Data.Scene> SceneReference
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::SELNERIO.ZWave.Data.Scene>("zwaveModel.FK_SecurityPasswordScenes_Scene", "Scene");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::SELNERIO.ZWave.Data.Scene>("zwaveModel.FK_SecurityPasswordScenes_Scene", "Scene", value);
                }
            }
        }

        #endregion

    }

    #endregion

    
}
