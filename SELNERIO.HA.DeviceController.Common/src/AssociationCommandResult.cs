/*
 * Carries the outcome of an association command: a success flag, an error message and the Guids
 * that were associated.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.HA.DeviceController.Common
{
    public class AssociationCommandResult
    {
        public bool success { get; set; }
        public string errorMessage { get; set; }
        public List<Guid> associatedIds { get; set; }
    }
}
