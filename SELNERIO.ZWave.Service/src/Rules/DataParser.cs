/*
 * Turns a rule's user-entered trigger settings, each a string tagged with a template type, into
 * typed values on one DataParser. parseData walks the list once, parses each entry by its type and
 * stores the result in the matching property. An entry that fails to parse clears isValid but does
 * not stop the loop, so the other values are still filled. Some failures are always logged through
 * Data.Rules.writeLog, some only when the rule has logging enabled, and some not at all. After the
 * loop, an unset days-of-week list is filled with 0 through 6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.Service.Rules
{
    public class DataParser
    {
        public IntervalTypes? intervalType { get; set; }
        /// <summary>
        /// Starts true in parseData and is only ever set to false there, so a single bad entry
        /// marks the whole result invalid.
        /// </summary>
        public bool isValid { get; set; }
        public double? intervalNumber { get; set; }
        public DateTime? targetDate { get; set; }
        /// <summary>
        /// Never null after parseData, because when left unset it is filled with the seven values 0
        /// to 6.
        /// </summary>
        public List<int> daysOfWeek { get; set; }
        /// <summary>
        /// Stays null when no NodeIdList entry is present or its text is empty, so callers must
        /// check for that themselves.
        /// </summary>
        public List<Guid> nodeIdList { get; set; }
        /// <summary>
        /// Zero unless a MinuteOffset entry parses.
        /// </summary>
        public int minuteOffset { get; set; }

        /// <summary>
        /// data must not be null, because it is enumerated directly. Entries whose template type
        /// has no case below are ignored, and a later entry of the same type overwrites an earlier
        /// one.
        /// </summary>
        public static DataParser parseData(List<RuleTriggerUserDataDTO> data, RulesDTO rule)
        {
            
            
            DataParser parser = new DataParser() { isValid = true };
            foreach (RuleTriggerUserDataDTO dto in data)
            {
                switch (dto.ruleTriggerDataTemplateType)
                {
                    case RuleTriggerDataTemplateType.NodeIdList:
                        try
                        {
                            // Empty or null text leaves nodeIdList null without marking the result
                            // invalid.
                            if (String.IsNullOrEmpty(dto.triggerData))
                                break;

                            // Select is lazy, so Guid.Parse actually runs inside ToList on the
                            // next line, still within the try. One malformed id such as "abc"
                            // throws and discards the whole list.
                            IEnumerable<Guid> idList = dto.triggerData.Split(new char[] { ',' }).Select(node => Guid.Parse(node));
                            parser.nodeIdList = idList.ToList();
                        }
                        catch (Exception)
                        {
                            if(dto.triggerData!="")
                                parser.isValid = false;

                            // This log line is written whether or not the rule has logging
                            // enabled.
                            Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for NodeIds.", dto.triggerData), rule, BusinessObjects.DBSettings.logSceneData);
                        }
                        break;

                    case RuleTriggerDataTemplateType.MinMinutes:
                        int minMinutes = 0;
                        // Text that is not a whole number marks the result invalid with no log
                        // entry, and minMinutes then stays 0.
                        if (!Int32.TryParse(dto.triggerData, out minMinutes))
                        {
                            parser.isValid = false;
                        }
                        else
                        {
                            parser.minMinutes = minMinutes;
                        }
                        break;
                    case RuleTriggerDataTemplateType.MaxMinutes:
                        int maxMinutes = 0;
                        // Handled like MinMinutes: a failed parse marks the result invalid without
                        // logging, and maxMinutes stays 0.
                        if (!Int32.TryParse(dto.triggerData, out maxMinutes))
                        {
                            parser.isValid = false;
                        }
                        else
                        {
                            parser.maxMinutes = maxMinutes;
                        }
                        break;

                    case RuleTriggerDataTemplateType.DaysOfWeek:
                        try
                        {
                            // Leading and trailing commas are stripped, and the trimmed text is
                            // written back into the caller's entry. For example, ",1,3," becomes
                            // "1,3" and yields [1, 3]. Null text throws here and ends in the
                            // catch, which marks the result invalid.
                            dto.triggerData = dto.triggerData.Trim(new char[] { ',' });
                            // Text that is empty or made only of commas leaves daysOfWeek null, so
                            // the defaults after the loop apply.
                            if (String.IsNullOrEmpty(dto.triggerData))
                                break;

                            // An empty piece between commas, as in "1,,3", makes Int32.Parse throw
                            // when ToList enumerates, and the result is marked invalid. The
                            // numbers are not checked against the 0 to 6 range.
                            IEnumerable<int> days = dto.triggerData.Split(new char[] { ',' }).Select(day => Int32.Parse(day));
                            parser.daysOfWeek = days.ToList();
                        }
                        catch
                        {
                            parser.isValid = false;
                            Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for Days of Week.", dto.triggerData), rule, BusinessObjects.DBSettings.logSceneData);
                        }
                        break;

                    case RuleTriggerDataTemplateType.TargetDate:
                        DateTime TargetDate;
                        // Parsed with the current culture's date formats, so the same text can
                        // succeed or fail depending on the service's culture.
                        if (!DateTime.TryParse(dto.triggerData, out TargetDate))
                        {
                            parser.isValid = false;
                            if(rule.enableLogging)
                                Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for Target Date.", dto.triggerData), rule, BusinessObjects.DBSettings.logSceneData);
                        }
                        else
                        {
                            parser.targetDate = TargetDate;
                        }
                        break;

                    case RuleTriggerDataTemplateType.Interval:
                        IntervalTypes Interval;
                        // Enum.TryParse matches member names case-sensitively. It also accepts
                        // numeric text, which succeeds even when the number matches no named
                        // member.
                        if (!Enum.TryParse<IntervalTypes>(dto.triggerData, out Interval))
                        {
                            parser.isValid = false;
                            if (rule.enableLogging)
                                Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for Interval.", dto.triggerData), rule, BusinessObjects.DBSettings.logSceneData);
                        }
                        else
                        {
                            parser.intervalType = Interval;
                        }
                        break;

                    case RuleTriggerDataTemplateType.IntervalNumber:
                        double IntervalNumber;
                        // Also depends on culture: "10.5" parses as ten and a half only where the
                        // period is the decimal separator.
                        if (!Double.TryParse(dto.triggerData, out IntervalNumber))
                        {
                            parser.isValid = false;
                            if (rule.enableLogging)
                                Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for Interval Number. Expected decimal value such as 10.5, 100, etc.", dto.triggerData), rule, BusinessObjects.DBSettings.logSceneData);
                        }
                        else
                        {
                            parser.intervalNumber = IntervalNumber;
                        }
                        break;

                    case RuleTriggerDataTemplateType.OffToOn:
                        bool offToOn = true;
                        // Empty text is accepted, but the local default of true is never copied,
                        // so offToOn keeps its default of false. Boolean.TryParse accepts "true"
                        // or "false" in any letter case, so the "True" and "False" text written by
                        // bool.ToString parses back.
                        if (!String.IsNullOrEmpty(dto.triggerData))
                        {
                            if (!Boolean.TryParse(dto.triggerData, out offToOn))
                            {
                                parser.isValid = false;
                                if (rule.enableLogging)
                                    Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for Off to On. Expected a value of '{1}' or '{2}'.", dto.triggerData, Boolean.TrueString, Boolean.FalseString), rule, BusinessObjects.DBSettings.logSceneData);
                            }
                            else
                            {
                                parser.offToOn = offToOn;
                            }
                        }
                        break;

                    case RuleTriggerDataTemplateType.OnToOff:
                        bool onToOff = true;
                        // Same handling as OffToOn: empty text leaves onToOff false, and only a
                        // failed parse marks the result invalid.
                        if (!String.IsNullOrEmpty(dto.triggerData))
                        {
                            if (!Boolean.TryParse(dto.triggerData, out onToOff))
                            {
                                parser.isValid = false;
                                if (rule.enableLogging)
                                    Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for On to Off. Expected a value of '{1}' or '{2}'.", dto.triggerData, Boolean.TrueString, Boolean.FalseString), rule, BusinessObjects.DBSettings.logSceneData);
                            }
                            else
                            {
                                parser.onToOff = onToOff;
                            }
                        }
                        break;

                    case RuleTriggerDataTemplateType.AnyLevelChange:
                        bool AnyLevelChange = true;
                        // Same handling as OffToOn, applied to anyLevelChange.
                        if (!String.IsNullOrEmpty(dto.triggerData))
                        {
                            if (!Boolean.TryParse(dto.triggerData, out AnyLevelChange))
                            {
                                parser.isValid = false;
                                if (rule.enableLogging)
                                    Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for Any Level Change. Expected a value of '{1}' or '{2}'.", dto.triggerData, Boolean.TrueString, Boolean.FalseString), rule, BusinessObjects.DBSettings.logSceneData);
                            }
                            else
                            {
                                parser.anyLevelChange = AnyLevelChange;
                            }
                        }
                        break;

                    case RuleTriggerDataTemplateType.TargetLevelValueForChange:
                        try
                        {
                            double targetValue = 0;
                            // A parsed number stores the target and also sets targetLevelChange,
                            // which switches on the target-level test. A failed parse marks the
                            // result invalid without a log entry.
                            if (!double.TryParse(dto.triggerData, out targetValue))
                            {
                                parser.isValid = false;
                            }
                            else
                            {
                                parser.targetLevelValue = targetValue;
                                parser.targetLevelChange = true;
                            }
                        }
                        catch { }
                        break;

                    case RuleTriggerDataTemplateType.MinuteOffset:
                        int offset = 0;
                        // A whole number, which may be negative, is stored as is; anything else
                        // marks the result invalid and is logged only when logging is enabled.
                        if (Int32.TryParse(dto.triggerData, out offset))
                        {
                            parser.minuteOffset = offset;
                        }
                        else
                        {
                            parser.isValid = false;
                            if (rule.enableLogging)
                                Data.Rules.writeLog(string.Format("Unrecognized value '{0}' entered for Minute Offset. ", dto.triggerData), rule, BusinessObjects.DBSettings.logSceneData);
                        }
                        break;
                }
            }

            // Ensures the list is never null and holds seven entries when no days were given.
            if (parser.daysOfWeek == null)
            {
                parser.daysOfWeek = new List<int>();
                for (int i = 0; i <= 6; i++)
                {
                    parser.daysOfWeek.Add(i);
                }
            }

            return parser;
        }

        public int minMinutes
        {
            get;
            set;
        }

        public int maxMinutes
        {
            get;
            set;
        }

        public bool offToOn
        {
            get;
            set;
        }

        public bool onToOff
        {
            get;
            set;
        }

        public bool anyLevelChange
        {
            get;
            set;
        }

        public double targetLevelValue
        {
            get;
            set;
        }

        /// <summary>
        /// True only after a TargetLevelValueForChange entry has parsed; while this is false,
        /// targetLevelValue stays 0 and is not tested.
        /// </summary>
        public bool targetLevelChange
        {
            get;
            set;
        }

    }
}
