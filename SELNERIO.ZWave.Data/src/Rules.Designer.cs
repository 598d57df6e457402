#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNERIO.ZWave.Data
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="Rules")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class Rules : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new Rules object.
        /// </summary>
        /// <param name="ruleId">Initial value of the ruleId property.</param>
        /// <param name="ruleName">Initial value of the ruleName property.</param>
        /// <param name="active">Initial value of the active property.</param>
        /// <param name="scriptName">Initial value of the scriptName property.</param>
        /// <param name="enableLogging">Initial value of the enableLogging property.</param>
        public static Rules CreateRules(global::System.Guid ruleId, global::System.String ruleName, global::System.Boolean active, global::System.String scriptName, global::System.Boolean enableLogging)
        {
            Rules rules = new Rules();
            rules.ruleId = ruleId;
            rules.ruleName = ruleName;
            rules.active = active;
            rules.scriptName = scriptName;
            rules.enableLogging = enableLogging;
            return rules;
        }
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid ruleId
        {
            get
            {
                return _ruleId;
            }
            set
            {
                if (_ruleId != value)
                {
                    ruleIdChanging(value);
                    ReportPropertyChanging("ruleId");
                    _ruleId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("ruleId");
                    ruleIdChanged();
                }
            }
        }
        private global::System.Guid _ruleId;
        partial void ruleIdChanging(global::System.Guid value);
        partial void ruleIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String ruleName
        {
            get
            {
                return _ruleName;
            }
            set
            {
                ruleNameChanging(value);
                ReportPropertyChanging("ruleName");
                _ruleName = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("ruleName");
                ruleNameChanged();
            }
        }
        private global::System.String _ruleName;
        partial void ruleNameChanging(global::System.String value);
        partial void ruleNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean active
        {
            get
            {
                return _active;
            }
            set
            {
                activeChanging(value);
                ReportPropertyChanging("active");
                _active = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("active");
                activeChanged();
            }
        }
        private global::System.Boolean _active;
        partial void activeChanging(global::System.Boolean value);
        partial void activeChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String scriptName
        {
            get
            {
                return _scriptName;
            }
            set
            {
                scriptNameChanging(value);
                ReportPropertyChanging("scriptName");
                _scriptName = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("scriptName");
                scriptNameChanged();
            }
        }
        private global::System.String _scriptName;
        partial void scriptNameChanging(global::System.String value);
        partial void scriptNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Boolean enableLogging
        {
            get
            {
                return _enableLogging;
            }
            set
            {
                enableLoggingChanging(value);
                ReportPropertyChanging("enableLogging");
                _enableLogging = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("enableLogging");
                enableLoggingChanged();
            }
        }
        private global::System.Boolean _enableLogging;
        partial void enableLoggingChanging(global::System.Boolean value);
        partial void enableLoggingChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.String description
        {
            get
            {
                return _description;
            }
            set
            {
                descriptionChanging(value);
                ReportPropertyChanging("description");
                _description = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("description");
                descriptionChanged();
            }
        }
        private global::System.String _description;
        partial void descriptionChanging(global::System.String value);
        partial void descriptionChanged();

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTrigger_Rules", "RuleTrigger")]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityCollection<RuleTrigger> RuleTrigger
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RuleTrigger>("zwaveModel.FK_RuleTrigger_Rules", "RuleTrigger");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RuleTrigger>("zwaveModel.FK_RuleTrigger_Rules", "RuleTrigger", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerUserData_Rules", "RuleTriggerUserData")]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityCollection<RuleTriggerUserData> RuleTriggerUserData
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RuleTriggerUserData>("zwaveModel.FK_RuleTriggerUserData_Rules", "RuleTriggerUserData");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RuleTriggerUserData>("zwaveModel.FK_RuleTriggerUserData_Rules", "RuleTriggerUserData", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleEvents_Rules", "RuleEventLogs")]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityCollection<RuleEventLog> RuleEventLogs
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RuleEventLog>("zwaveModel.FK_RuleEvents_Rules", "RuleEventLogs");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RuleEventLog>("zwaveModel.FK_RuleEvents_Rules", "RuleEventLogs", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleCondition_Rules", "RuleCondition")]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityCollection<RuleCondition> RuleCondition
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RuleCondition>("zwaveModel.FK_RuleCondition_Rules", "RuleCondition");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RuleCondition>("zwaveModel.FK_RuleCondition_Rules", "RuleCondition", value);
                }
            }
        }

        #endregion

        public static SELNERIO.Common.RulesDTO getRule(Guid ruleId)
        {
            using (var c = Context.getContext())
            {
                var rules = toList(c.Rules.Where(r => r.ruleId == ruleId));
                return rules.Count == 0 ? null : rules[0];
            }
        }

        public static List<SELNERIO.Common.RulesDTO> getSceneRules(Guid sceneId)
        {
            var scene = Scene.getScene(sceneId);
            return getRules(false).Where(r => r.userData.ToList().Any(d => d.triggerTypeDataTemplateId == (int)SELNERIO.Common.RuleTriggerDataTemplateType.SceneName && d.triggerData == scene.sceneName)).ToList();
        }

        public static List<SELNERIO.Common.RulesDTO> getRules(bool includeInactive)
        {
            using (var c = Context.getContext())
            {
                var rules = c.Rules.Select(r => r);
                if (!includeInactive)
                {
                    rules = rules.Where(r => r.active);
                }
                return toList(rules);
            }
        }

        public static Guid saveRule(Guid? ruleId, string ruleName, string description, bool enabled, bool enableLogging, string scriptName, int triggerTypeId)
        {
            using (var c = Context.getContext())
            {
                var rule = c.Rules.Where(r => r.ruleId == ruleId).FirstOrDefault();
                if (rule == null)
                {
                    rule = new Rules();
                    rule.ruleId = Guid.NewGuid();
                    c.Rules.AddObject(rule);
                }
                rule.enableLogging = enableLogging;
                rule.ruleName = ruleName;
                rule.description = description;
                rule.active = enabled;
                rule.scriptName = scriptName;

                c.SaveChanges();

                var ruleTrigger = c.RuleTrigger.Where(t => t.ruleId == ruleId).FirstOrDefault();
                if (ruleTrigger == null)
                {
                    ruleTrigger = new RuleTrigger();
                    ruleTrigger.triggerId = Guid.NewGuid();
                    ruleTrigger.ruleId = rule.ruleId;
                    c.RuleTrigger.AddObject(ruleTrigger);
                }
                ruleTrigger.ruleTriggerTypeEventId = triggerTypeId;

                c.SaveChanges();

                return rule.ruleId;
            }
        }

        public static void writeLog(string log, Guid ruleId)
        {
            try
            {
                using (var c = Context.getContext())
                {
                    var entry = new RuleEventLog();
                    entry.ruleId = ruleId;
                    entry.eventId = Guid.NewGuid();
                    entry.logMessage = log;
                    entry.eventDate = DateTime.Now;
                    c.RuleEventLogs.AddObject(entry);
                    c.SaveChanges();
                }
            }
            catch
            { }
        }

        public static void writeLog(string log, SELNERIO.Common.RulesDTO rule, bool logExtraSceneData)
        {
            try
            {
                Guid ruleId = rule.ruleId;
                if ((ruleId == default(Guid)) & logExtraSceneData)
                {
                    SELNERIO.Common.Logger.writeLog(String.Format("SceneTrigger {0}: {1}", rule.ruleName, log));
                    return;
                }
                using (var c = Context.getContext())
                {
                    var entry = new RuleEventLog();
                    entry.ruleId = ruleId;
                    entry.eventId = Guid.NewGuid();
                    entry.logMessage = log;
                    entry.eventDate = DateTime.Now;
                    c.RuleEventLogs.AddObject(entry);
                    c.SaveChanges();
                }
            }
            catch
            { }
        }

        public static void deleteRule(Guid ruleId)
        {
            using (var c = Context.getContext())
            {
                var rule = c.Rules.Where(r => r.ruleId == ruleId).FirstOrDefault();
                var triggers = c.RuleTrigger.Where(t => t.ruleId == ruleId);
                var data = c.RuleTriggerUserData.Where(rd => rd.ruleId == ruleId);
                var logs = c.RuleEventLogs.Where(r => r.ruleId == ruleId);
                var conditions = c.RuleCondition.Where(cond => cond.ruleId == ruleId);
                foreach (var cond in conditions)
                {
                    c.DeleteObject(cond);
                }
                foreach (var log in logs)
                {
                    c.DeleteObject(log);
                }
                foreach (var d in data)
                {
                    c.DeleteObject(d);
                }
                foreach (var t in triggers)
                {
                    c.DeleteObject(t);
                }
                c.DeleteObject(rule);
                c.SaveChanges();
            }
        }

        public static List<SELNERIO.Common.RuleConditionDto> getRuleConditions(Guid ruleId)
        {
            using (var c = Context.getContext())
            {
                var conditions = c.RuleCondition.Where(cond => cond.ruleId == ruleId);
                return toRuleConditionList(conditions);
            }
        }

        private static List<SELNERIO.Common.RuleConditionDto> toRuleConditionList(IQueryable<RuleCondition> data)
        {
            return data.Select(d => new SELNERIO.Common.RuleConditionDto()
            {
                ruleId = d.ruleId,
                conditionId = d.conditionId,
                conditionTypeRaw = d.conditionType,
                data1 = d.data1,
                data2 = d.data2,
                data3 = d.data3,
                data4 = d.data4,
                data5 = d.data5,
                data6 = d.data6
            }).ToList();
        }

        public static void saveCondition(Guid conditionId, Guid ruleId, SELNERIO.Common.RuleConditionTypes conditionType, string data1, string data2, string data3, string data4, string data5, string data6)
        {
            using (var c = Context.getContext())
            {
                var condition = c.RuleCondition.Where(cond => cond.conditionId == conditionId).FirstOrDefault();
                if (condition == null)
                {
                    condition = new RuleCondition();
                    condition.conditionId = Guid.NewGuid();
                    c.AddToRuleCondition(condition);
                }
                condition.conditionType = (int)conditionType;
                condition.ruleId = ruleId;
                condition.data1 = data1;
                condition.data2 = data2;
                condition.data3 = data3;
                condition.data4 = data4;
                condition.data5 = data5;
                condition.data6 = data6;
                c.SaveChanges();
            }
        }

        public static void deleteCondition(Guid conditionId)
        {
            using (var c = Context.getContext())
            {
                var condition = c.RuleCondition.Where(cond => cond.conditionId == conditionId).FirstOrDefault();
                c.DeleteObject(condition);
                c.SaveChanges();
            }
        }

        /// <summary>
        /// Reads each rule with its triggers and their data; ruleTriggerId is the event type of the
        /// first trigger, and conditions stay null so the rule reads them when it runs.
        /// </summary>
        private static List<SELNERIO.Common.RulesDTO> toList(IQueryable<Rules> data)
        {
            List<SELNERIO.Common.RulesDTO> list = new List<SELNERIO.Common.RulesDTO>();
            foreach (Rules rule in data.ToList())
            {
                rule.RuleTrigger.Load();
                rule.RuleTriggerUserData.Load();
                list.Add(new SELNERIO.Common.RulesDTO()
                {
                    ruleId = rule.ruleId,
                    ruleName = rule.ruleName,
                    description = rule.description,
                    active = rule.active,
                    enableLogging = rule.enableLogging,
                    scriptName = rule.scriptName,
                    ruleTriggerId = rule.RuleTrigger.Select(t => t.ruleTriggerTypeEventId).FirstOrDefault(),
                    triggers = rule.RuleTrigger.Select(t => new SELNERIO.Common.RuleTriggerDTO()
                    {
                        ruleId = t.ruleId,
                        triggerId = t.triggerId,
                        triggerTypeEventId = t.ruleTriggerTypeEventId
                    }).ToList(),
                    userData = rule.RuleTriggerUserData.Select(u => new SELNERIO.Common.RuleTriggerUserDataDTO()
                    {
                        triggerData = u.triggerData,
                        triggerId = u.triggerId,
                        triggerTypeDataTemplateId = u.triggerTypeDataTemplateId
                    }).ToList()
                });
            }
            return list;
        }
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="zwaveModel", Name="RuleTrigger")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public partial class RuleTrigger : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new RuleTrigger object.
        /// </summary>
        /// <param name="triggerId">Initial value of the triggerId property.</param>
        /// <param name="ruleId">Initial value of the ruleId property.</param>
        /// <param name="ruleTriggerTypeEventId">Initial value of the ruleTriggerTypeEventId property.</param>
        public static RuleTrigger CreateRuleTrigger(global::System.Guid triggerId, global::System.Guid ruleId, global::System.Int32 ruleTriggerTypeEventId)
        {
            RuleTrigger ruleTrigger = new RuleTrigger();
            ruleTrigger.triggerId = triggerId;
            ruleTrigger.ruleId = ruleId;
            ruleTrigger.ruleTriggerTypeEventId = ruleTriggerTypeEventId;
            return ruleTrigger;
        }
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid triggerId
        {
            get
            {
                return _triggerId;
            }
            set
            {
                if (_triggerId != value)
                {
                    triggerIdChanging(value);
                    ReportPropertyChanging("triggerId");
                    _triggerId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("triggerId");
                    triggerIdChanged();
                }
            }
        }
        private global::System.Guid _triggerId;
        partial void triggerIdChanging(global::System.Guid value);
        partial void triggerIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid ruleId
        {
            get
            {
                return _ruleId;
            }
            set
            {
                ruleIdChanging(value);
                ReportPropertyChanging("ruleId");
                _ruleId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ruleId");
                ruleIdChanged();
            }
        }
        private global::System.Guid _ruleId;
        partial void ruleIdChanging(global::System.Guid value);
        partial void ruleIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int32 ruleTriggerTypeEventId
        {
            get
            {
                return _ruleTriggerTypeEventId;
            }
            set
            {
                ruleTriggerTypeEventIdChanging(value);
                ReportPropertyChanging("ruleTriggerTypeEventId");
                _ruleTriggerTypeEventId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("ruleTriggerTypeEventId");
                ruleTriggerTypeEventIdChanged();
            }
        }
        private global::System.Int32 _ruleTriggerTypeEventId;
        partial void ruleTriggerTypeEventIdChanging(global::System.Int32 value);
        partial void ruleTriggerTypeEventIdChanged();

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTrigger_Rules", "Rules")]
        public Rules Rules
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleTrigger_Rules", "Rules").Value;
            }
            set
            {
                ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleTrigger_Rules", "Rules").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityReference<Rules> RulesReference
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Rules>("zwaveModel.FK_RuleTrigger_Rules", "Rules");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Rules>("zwaveModel.FK_RuleTrigger_Rules", "Rules", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTriggerUserData_RuleTrigger", "RuleTriggerUserData")]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityCollection<RuleTriggerUserData> RuleTriggerUserData
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<RuleTriggerUserData>("zwaveModel.FK_RuleTriggerUserData_RuleTrigger", "RuleTriggerUserData");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<RuleTriggerUserData>("zwaveModel.FK_RuleTriggerUserData_RuleTrigger", "RuleTriggerUserData", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("zwaveModel", "FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTriggerTypeEvents")]
        public RuleTriggerTypeEvents RuleTriggerTypeEvents
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTriggerTypeEvents").Value;
            }
            set
            {
                ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTriggerTypeEvents").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Entity.Core.Objects.DataClasses.EntityReference<RuleTriggerTypeEvents> RuleTriggerTypeEventsReference
        {
            get
            {
                return ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTriggerTypeEvents");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Entity.Core.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RuleTriggerTypeEvents>("zwaveModel.FK_RuleTrigger_RuleTriggerTypesEvent", "RuleTriggerTypeEvents", value);
                }
            }
        }

        #endregion

    }

    #endregion

    #region ComplexTypes
    #endregion
}

#pragma warning restore 1591
