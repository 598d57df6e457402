/*
 * Links a security password to a scene by id, with a view flag and the scene name.
 */
using System;

namespace SELNERIO.HA.DeviceController.Common
{
    public class SecurityPasswordSceneDto
    {
        public Guid id { get; set; }
        public Guid passwordId { get; set; }
        public Guid sceneId { get; set; }
        public bool view { get; set; }
        public string sceneName { get; set; }
    }
}
