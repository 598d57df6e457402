namespace Pridevex.PCController.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("111")]
        public int FormWidth {
            get {
                return ((int)(this["FormWidth"]));
            }
            set {
                this["FormWidth"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("111")]
        public int FormHeight {
            get {
                return ((int)(this["FormHeight"]));
            }
            set {
                this["FormHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public global::System.Windows.Forms.FormWindowState FormState {
            get {
                return ((global::System.Windows.Forms.FormWindowState)(this["FormState"]));
            }
            set {
                this["FormState"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastUsedDevice {
            get {
                return ((string)(this["LastUsedDevice"]));
            }
            set {
                this["LastUsedDevice"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeAvControlPoint_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeAvControlPoint_NodeColor"]));
            }
            set {
                this["GenericTypeAvControlPoint_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("170, 170, 170")]
        public global::System.Drawing.Color GenericTypeEntryControl_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeEntryControl_NodeColor"]));
            }
            set {
                this["GenericTypeEntryControl_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 255, 153")]
        public global::System.Drawing.Color GenericTypeGenericController_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeGenericController_NodeColor"]));
            }
            set {
                this["GenericTypeGenericController_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("230, 230, 28")]
        public global::System.Drawing.Color GenericTypeMeter_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeMeter_NodeColor"]));
            }
            set {
                this["GenericTypeMeter_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeMeterPulse_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeMeterPulse_NodeColor"]));
            }
            set {
                this["GenericTypeMeterPulse_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeNonInteroperable_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeNonInteroperable_NodeColor"]));
            }
            set {
                this["GenericTypeNonInteroperable_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeRepeaterSlave_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeRepeaterSlave_NodeColor"]));
            }
            set {
                this["GenericTypeRepeaterSlave_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeSemiInteroperable_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSemiInteroperable_NodeColor"]));
            }
            set {
                this["GenericTypeSemiInteroperable_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeSensorAlarm_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSensorAlarm_NodeColor"]));
            }
            set {
                this["GenericTypeSensorAlarm_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0, 170, 0")]
        public global::System.Drawing.Color GenericTypeSensorBinary_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSensorBinary_NodeColor"]));
            }
            set {
                this["GenericTypeSensorBinary_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("17, 17, 17")]
        public global::System.Drawing.Color GenericTypeSensorMultilevel_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSensorMultilevel_NodeColor"]));
            }
            set {
                this["GenericTypeSensorMultilevel_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("153, 153, 255")]
        public global::System.Drawing.Color GenericTypeStaticController_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeStaticController_NodeColor"]));
            }
            set {
                this["GenericTypeStaticController_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("102, 0, 0")]
        public global::System.Drawing.Color GenericTypeSwitchBinary_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSwitchBinary_NodeColor"]));
            }
            set {
                this["GenericTypeSwitchBinary_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Red")]
        public global::System.Drawing.Color GenericTypeSwitchMultilevel_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSwitchMultilevel_NodeColor"]));
            }
            set {
                this["GenericTypeSwitchMultilevel_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeSwitchRemote_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSwitchRemote_NodeColor"]));
            }
            set {
                this["GenericTypeSwitchRemote_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeSwitchToggle_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeSwitchToggle_NodeColor"]));
            }
            set {
                this["GenericTypeSwitchToggle_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeThermostat_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeThermostat_NodeColor"]));
            }
            set {
                this["GenericTypeThermostat_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeWindowCovering_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeWindowCovering_NodeColor"]));
            }
            set {
                this["GenericTypeWindowCovering_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeZipGateway_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeZipGateway_NodeColor"]));
            }
            set {
                this["GenericTypeZipGateway_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color GenericTypeZipNode_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["GenericTypeZipNode_NodeColor"]));
            }
            set {
                this["GenericTypeZipNode_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("153, 0, 255")]
        public global::System.Drawing.Color Unknown_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["Unknown_NodeColor"]));
            }
            set {
                this["Unknown_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color NoNode_NodeColor {
            get {
                return ((global::System.Drawing.Color)(this["NoNode_NodeColor"]));
            }
            set {
                this["NoNode_NodeColor"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public byte[] CommandClassesStore {
            get {
                return ((byte[])(this["CommandClassesStore"]));
            }
            set {
                this["CommandClassesStore"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"<?xml version=""1.0"" encoding=""utf-16""?>
<!--DockPanel configuration file. Author: Weifen Luo, all rights reserved.-->
<!--!!! AUTOMATICALLY GENERATED FILE. DO NOT MODIFY !!!-->
<DockPanel FormatVersion=""1.0"" DockLeftPortion=""0.346590909090909"" DockRightPortion=""0.25"" DockTopPortion=""0.517778078973524"" DockBottomPortion=""0.482221921026476"" ActiveDocumentPane=""8"" ActivePane=""6"">
  <Contents Count=""6"">
    <Content ID=""0"" PersistString=""Pridevex.PCController.UI.AssociationsForm"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" />
    <Content ID=""1"" PersistString=""Pridevex.PCController.UI.CommandClassForm"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" />
    <Content ID=""2"" PersistString=""Pridevex.PCController.UI.NodeForm"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" />
    <Content ID=""3"" PersistString=""Pridevex.PCController.UI.ControllerForm"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" />
    <Content ID=""4"" PersistString=""Pridevex.PCController.UI.SetupRouteForm"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" />
    <Content ID=""5"" PersistString=""Pridevex.PCController.UI.LogForm"" AutoHidePortion=""0.25"" IsHidden=""False"" IsFloat=""False"" />
  </Contents>
  <Panes Count=""9"">
    <Pane ID=""0"" DockState=""Float"" ActiveContent=""-1"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""5"" />
      </Contents>
    </Pane>
    <Pane ID=""1"" DockState=""Float"" ActiveContent=""-1"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""4"" />
      </Contents>
    </Pane>
    <Pane ID=""2"" DockState=""Float"" ActiveContent=""-1"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""3"" />
      </Contents>
    </Pane>
    <Pane ID=""3"" DockState=""Float"" ActiveContent=""-1"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""2"" />
      </Contents>
    </Pane>
    <Pane ID=""4"" DockState=""Float"" ActiveContent=""-1"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""1"" />
      </Contents>
    </Pane>
    <Pane ID=""5"" DockState=""Float"" ActiveContent=""-1"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""0"" />
      </Contents>
    </Pane>
    <Pane ID=""6"" DockState=""DockLeft"" ActiveContent=""2"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""2"" />
      </Contents>
    </Pane>
    <Pane ID=""7"" DockState=""DockBottom"" ActiveContent=""5"">
      <Contents Count=""1"">
        <Content ID=""0"" RefID=""5"" />
      </Contents>
    </Pane>
    <Pane ID=""8"" DockState=""Document"" ActiveContent=""3"">
      <Contents Count=""4"">
        <Content ID=""0"" RefID=""3"" />
        <Content ID=""1"" RefID=""1"" />
        <Content ID=""2"" RefID=""0"" />
        <Content ID=""3"" RefID=""4"" />
      </Contents>
    </Pane>
  </Panes>
  <DockWindows>
    <DockWindow ID=""0"" DockState=""Document"" ZOrderIndex=""0"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""8"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" />
      </NestedPanes>
    </DockWindow>
    <DockWindow ID=""1"" DockState=""DockLeft"" ZOrderIndex=""3"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""6"" PrevPane=""-1"" Alignment=""Left"" Proportion=""0.5"" />
      </NestedPanes>
    </DockWindow>
    <DockWindow ID=""2"" DockState=""DockRight"" ZOrderIndex=""4"">
      <NestedPanes Count=""0"" />
    </DockWindow>
    <DockWindow ID=""3"" DockState=""DockTop"" ZOrderIndex=""2"">
      <NestedPanes Count=""0"" />
    </DockWindow>
    <DockWindow ID=""4"" DockState=""DockBottom"" ZOrderIndex=""1"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""7"" PrevPane=""-1"" Alignment=""Left"" Proportion=""0.5"" />
      </NestedPanes>
    </DockWindow>
  </DockWindows>
  <FloatWindows Count=""6"">
    <FloatWindow ID=""0"" Bounds=""499, 569, 300, 300"" ZOrderIndex=""0"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""3"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" />
      </NestedPanes>
    </FloatWindow>
    <FloatWindow ID=""1"" Bounds=""869, 495, 300, 300"" ZOrderIndex=""1"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""2"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" />
      </NestedPanes>
    </FloatWindow>
    <FloatWindow ID=""2"" Bounds=""191, 608, 300, 300"" ZOrderIndex=""2"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""4"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" />
      </NestedPanes>
    </FloatWindow>
    <FloatWindow ID=""3"" Bounds=""614, 291, 300, 300"" ZOrderIndex=""3"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""0"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" />
      </NestedPanes>
    </FloatWindow>
    <FloatWindow ID=""4"" Bounds=""980, 172, 300, 300"" ZOrderIndex=""4"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""5"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" />
      </NestedPanes>
    </FloatWindow>
    <FloatWindow ID=""5"" Bounds=""708, 207, 300, 300"" ZOrderIndex=""5"">
      <NestedPanes Count=""1"">
        <Pane ID=""0"" RefID=""1"" PrevPane=""-1"" Alignment=""Right"" Proportion=""0.5"" />
      </NestedPanes>
    </FloatWindow>
  </FloatWindows>
</DockPanel>")]
        public string DefaultLayout {
            get {
                return ((string)(this["DefaultLayout"]));
            }
            set {
                this["DefaultLayout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<!--DockPanel configuration file. Author: Weif" +
            "en Luo, all rights reserved.-->\r\n<!--!!! AUTOMATICALLY GENERATED FILE. DO NOT MODIF" +
            "Y !!!-->\r\n<DockPanel FormatVersion=\"1.0\" DockLeftPortion=\"0.346590909090909\" DockR" +
            "ightPortion=\"0.25\" DockTopPortion=\"0.517778078973524\" DockBottomPortion=\"0.4822219210" +
            "26476\" ActiveDocumentPane=\"8\" ActivePane=\"6\">\r\n  <Contents Count=\"6\">\r\n    <Conten" +
            "t ID=\"0\" PersistString=\"Pridevex.PCController.UI.AssociationsForm\" AutoHidePortion=\"0" +
            ".25\" IsHidden=\"False\" IsFloat=\"False\" />\r\n    <Content ID=\"1\" PersistString=\"Pridevex.P" +
            "CController.UI.CommandClassForm\" AutoHidePortion=\"0.25\" IsHidden=\"False\" IsFloat=\"Fal" +
            "se\" />\r\n    <Content ID=\"2\" PersistString=\"Pridevex.PCController.UI.NodeForm\" AutoHi" +
            "dePortion=\"0.25\" IsHidden=\"False\" IsFloat=\"False\" />\r\n    <Content ID=\"3\" PersistStr" +
            "ing=\"Pridevex.PCController.UI.ControllerForm\" AutoHidePortion=\"0.25\" IsHidden=\"False\" I" +
            "sFloat=\"False\" />\r\n    <Content ID=\"4\" PersistString=\"Pridevex.PCController.UI.SetupRo" +
            "uteForm\" AutoHidePortion=\"0.25\" IsHidden=\"False\" IsFloat=\"False\" />\r\n    <Content ID=" +
            "\"5\" PersistString=\"Pridevex.PCController.UI.LogForm\" AutoHidePortion=\"0.25\" IsHidden=\"F" +
            "alse\" IsFloat=\"False\" />\r\n  </Contents>\r\n  <Panes Count=\"9\">\r\n    <Pane ID=\"0\" Dock" +
            "State=\"Float\" ActiveContent=\"-1\">\r\n      <Contents Count=\"1\">\r\n        <Content ID" +
            "=\"0\" RefID=\"5\" />\r\n      </Contents>\r\n    </Pane>\r\n    <Pane ID=\"1\" DockState=\"Floa" +
            "t\" ActiveContent=\"-1\">\r\n      <Contents Count=\"1\">\r\n        <Content ID=\"0\" RefID=" +
            "\"4\" />\r\n      </Contents>\r\n    </Pane>\r\n    <Pane ID=\"2\" DockState=\"Float\" ActiveCo" +
            "ntent=\"-1\">\r\n      <Contents Count=\"1\">\r\n        <Content ID=\"0\" RefID=\"3\" />\r\n   " +
            "   </Contents>\r\n    </Pane>\r\n    <Pane ID=\"3\" DockState=\"Float\" ActiveContent=\"-1\">\r" +
            "\n      <Contents Count=\"1\">\r\n        <Content ID=\"0\" RefID=\"2\" />\r\n      </Contents" +
            ">\r\n    </Pane>\r\n    <Pane ID=\"4\" DockState=\"Float\" ActiveContent=\"-1\">\r\n      <Con" +
            "tents Count=\"1\">\r\n        <Content ID=\"0\" RefID=\"1\" />\r\n      </Contents>\r\n    </P" +
            "ane>\r\n    <Pane ID=\"5\" DockState=\"Float\" ActiveContent=\"-1\">\r\n      <Contents Coun" +
            "t=\"1\">\r\n        <Content ID=\"0\" RefID=\"0\" />\r\n      </Contents>\r\n    </Pane>\r\n    <" +
            "Pane ID=\"6\" DockState=\"DockLeft\" ActiveContent=\"2\">\r\n      <Contents Count=\"1\">\r\n" +
            "        <Content ID=\"0\" RefID=\"2\" />\r\n      </Contents>\r\n    </Pane>\r\n    <Pane ID=\"" +
            "7\" DockState=\"DockBottom\" ActiveContent=\"5\">\r\n      <Contents Count=\"1\">\r\n        <" +
            "Content ID=\"0\" RefID=\"5\" />\r\n      </Contents>\r\n    </Pane>\r\n    <Pane ID=\"8\" Dock" +
            "State=\"Document\" ActiveContent=\"3\">\r\n      <Contents Count=\"4\">\r\n        <Content " +
            "ID=\"0\" RefID=\"3\" />\r\n        <Content ID=\"1\" RefID=\"1\" />\r\n        <Content ID=\"2\" " +
            "RefID=\"0\" />\r\n        <Content ID=\"3\" RefID=\"4\" />\r\n      </Contents>\r\n    </Pane" +
            ">\r\n  </Panes>\r\n  <DockWindows>\r\n    <DockWindow ID=\"0\" DockState=\"Document\" ZOrderIn" +
            "dex=\"0\">\r\n      <NestedPanes Count=\"1\">\r\n        <Pane ID=\"0\" RefID=\"8\" PrevPane=\"-" +
            "1\" Alignment=\"Right\" Proportion=\"0.5\" />\r\n      </NestedPanes>\r\n    </DockWindow>\r\n " +
            "   <DockWindow ID=\"1\" DockState=\"DockLeft\" ZOrderIndex=\"3\">\r\n      <NestedPanes Count" +
            "=\"1\">\r\n        <Pane ID=\"0\" RefID=\"6\" PrevPane=\"-1\" Alignment=\"Left\" Proportion=\"0" +
            ".5\" />\r\n      </NestedPanes>\r\n    </DockWindow>\r\n    <DockWindow ID=\"2\" DockState=\"D" +
            "ockRight\" ZOrderIndex=\"4\">\r\n      <NestedPanes Count=\"0\" />\r\n    </DockWindow>\r\n  " +
            "  <DockWindow ID=\"3\" DockState=\"DockTop\" ZOrderIndex=\"2\">\r\n      <NestedPanes Count=" +
            "\"0\" />\r\n    </DockWindow>\r\n    <DockWindow ID=\"4\" DockState=\"DockBottom\" ZOrderIndex" +
            "=\"1\">\r\n      <NestedPanes Count=\"1\">\r\n        <Pane ID=\"0\" RefID=\"7\" PrevPane=\"-1\"" +
            " Alignment=\"Left\" Proportion=\"0.5\" />\r\n      </NestedPanes>\r\n    </DockWindow>\r\n  </" +
            "DockWindows>\r\n  <FloatWindows Count=\"6\">\r\n    <FloatWindow ID=\"0\" Bounds=\"499, 569, " +
            "300, 300\" ZOrderIndex=\"0\">\r\n      <NestedPanes Count=\"1\">\r\n        <Pane ID=\"0\" Ref" +
            "ID=\"3\" PrevPane=\"-1\" Alignment=\"Right\" Proportion=\"0.5\" />\r\n      </NestedPanes>\r\n  " +
            "  </FloatWindow>\r\n    <FloatWindow ID=\"1\" Bounds=\"869, 495, 300, 300\" ZOrderIndex=\"1\"" +
            ">\r\n      <NestedPanes Count=\"1\">\r\n        <Pane ID=\"0\" RefID=\"2\" PrevPane=\"-1\" Alignm" +
            "ent=\"Right\" Proportion=\"0.5\" />\r\n      </NestedPanes>\r\n    </FloatWindow>\r\n    <FloatW" +
            "indow ID=\"2\" Bounds=\"191, 608, 300, 300\" ZOrderIndex=\"2\">\r\n      <NestedPanes Count=\"1" +
            "\">\r\n        <Pane ID=\"0\" RefID=\"4\" PrevPane=\"-1\" Alignment=\"Right\" Proportion=\"0.5\" />\r" +
            "\n      </NestedPanes>\r\n    </FloatWindow>\r\n    <FloatWindow ID=\"3\" Bounds=\"614, 291, 30" +
            "0, 300\" ZOrderIndex=\"3\">\r\n      <NestedPanes Count=\"1\">\r\n        <Pane ID=\"0\" RefID=" +
            "\"0\" PrevPane=\"-1\" Alignment=\"Right\" Proportion=\"0.5\" />\r\n      </NestedPanes>\r\n    <" +
            "/FloatWindow>\r\n    <FloatWindow ID=\"4\" Bounds=\"980, 172, 300, 300\" ZOrderIndex=\"4\">\r\n" +
            "      <NestedPanes Count=\"1\">\r\n        <Pane ID=\"0\" RefID=\"5\" PrevPane=\"-1\" Alignment" +
            "=\"Right\" Proportion=\"0.5\" />\r\n      </NestedPanes>\r\n    </FloatWindow>\r\n    <FloatWin" +
            "dow ID=\"5\" Bounds=\"708, 207, 300, 300\" ZOrderIndex=\"5\">\r\n      <NestedPanes Count=\"1\">" +
            "\r\n        <Pane ID=\"0\" RefID=\"1\" PrevPane=\"-1\" Alignment=\"Right\" Proportion=\"0.5\" />\r\n " +
            "     </NestedPanes>\r\n    </FloatWindow>\r\n  </FloatWindows>\r\n</DockPanel>")]
        public string UserLayout {
            get {
                return ((string)(this["UserLayout"]));
            }
            set {
                this["UserLayout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("15")]
        public int DelaySchemeReportValue {
            get {
                return ((int)(this["DelaySchemeReportValue"]));
            }
            set {
                this["DelaySchemeReportValue"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int DelayToggleBasicGet {
            get {
                return ((int)(this["DelayToggleBasicGet"]));
            }
            set {
                this["DelayToggleBasicGet"] = value;
            }
        }
    }
}
