/*
 * Wraps a scene DTO for data binding: each property reads from and writes to the wrapped SceneDTO,
 * and most setters also push the change to the service through WebServiceProxy. The DTO is
 * supplied by updateScene and must be set before any property is used. The name and script setters
 * update the DTO, raise PropertyChanged, then save. The mobileVisible and enabled setters call the
 * service first, update the DTO only if that call returns, and raise no notification.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.InControl.Gui.HaProxy
{
    public class SceneProxy : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the name passed must match the
        /// bound property name exactly.
        /// </summary>
        private void onPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }

        public SceneDTO serviceScene { get; private set; }

        /// <summary>
        /// Changing the id only redirects later saves and the sceneDevices lookup; nothing is saved
        /// or notified here.
        /// </summary>
        public Guid sceneId
        {
            get 
            { 
                return this.serviceScene.sceneId; 
            }
            set
            {
                this.serviceScene.sceneId = value;
            }
        }

        public string sceneName
        {
            get
            {
                return this.serviceScene.sceneName;
            }
            set
            {
                this.serviceScene.sceneName = value;
                this.onPropertyChanged("sceneName");
                WebServiceProxy.saveScene(this.sceneId, value);
            }
        }

        public string scriptName
        {
            get
            {
                return this.serviceScene.scriptName;
            }
            set
            {
                this.serviceScene.scriptName = value;
                this.onPropertyChanged("scriptName");
                // scriptName passes false and scriptNamePost passes true as the third argument, so
                // one service call serves both fields.
                WebServiceProxy.setScriptName(this.sceneId, value, false);
            }
        }

        public string scriptNamePost
        {
            get
            {
                return this.serviceScene.scriptNamePost;
            }
            set
            {
                this.serviceScene.scriptNamePost = value;
                this.onPropertyChanged("scriptNamePost");
                WebServiceProxy.setScriptName(this.sceneId, value, true);
            }
        }

        public ObservableCollection<SceneProxyDevice> sceneDevices
        {
            get
            {
                // Each read queries the service for this scene's devices, so the collection is not
                // cached on the proxy.
                return WebServiceProxy.getHaServiceProxy().getSceneDevices(this.sceneId);
            }
            set
            {
                // Assigning any value only raises the notification, which makes bindings read the
                // getter again and fetch a fresh collection.
                this.onPropertyChanged("sceneDevices");
            }
        }

        public bool mobileVisible
        {
            get
            {
                return serviceScene.mobileVisible;
            }
            set
            {
                WebServiceProxy.getHaServiceProxy().setMobileSceneVisible(this.sceneId, value);
                this.serviceScene.mobileVisible = value;
            }
        }

        public bool enabled
        {
            get
            {
                return serviceScene.enabled;
            }
            set
            {
                WebServiceProxy.getHaServiceProxy().setSceneEnabled(this.sceneId, value);
                this.serviceScene.enabled = value;
            }
        }

        /// <summary>
        /// Swaps the DTO that every property reads; raises no PropertyChanged events.
        /// </summary>
        public void updateScene(SceneDTO serviceScene)
        {
            this.serviceScene = serviceScene;
        }
    }
}
