-- Version 49: the rule trigger event types (RuleTriggerTypeEventType), the data each kind of
-- trigger takes (RuleTriggerDataTemplateType), and which data belongs to which event type.

INSERT INTO [RuleTriggerTypeEvents] ([ruleTriggerTypeEventId], [eventName]) VALUES (1, 'Specific Date')
GO
INSERT INTO [RuleTriggerTypeEvents] ([ruleTriggerTypeEventId], [eventName]) VALUES (2, 'Randomly')
GO
INSERT INTO [RuleTriggerTypeEvents] ([ruleTriggerTypeEventId], [eventName]) VALUES (3, 'At Sunset')
GO
INSERT INTO [RuleTriggerTypeEvents] ([ruleTriggerTypeEventId], [eventName]) VALUES (4, 'At Sunrise')
GO
INSERT INTO [RuleTriggerTypeEvents] ([ruleTriggerTypeEventId], [eventName]) VALUES (5, 'At Scheduled Intervals')
GO
INSERT INTO [RuleTriggerTypeEvents] ([ruleTriggerTypeEventId], [eventName]) VALUES (6, 'On Device Change')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (1, 'TargetDate', 'Date and time to run', 'DateTime')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (2, 'DaysOfWeek', 'Days of the week', 'DaysOfWeek')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (3, 'MinMinutes', 'Earliest minute of the day', 'Integer')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (4, 'MaxMinutes', 'Latest minute of the day', 'Integer')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (5, 'Interval', 'Interval unit', 'Integer')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (6, 'IntervalNumber', 'Number of units between runs', 'Integer')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (7, 'Node', 'Devices to watch', 'NodeList')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (8, 'SceneName', 'Scene name', 'String')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (9, 'OffToOn', 'When turned on', 'Boolean')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (10, 'OnToOff', 'When turned off', 'Boolean')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (11, 'AnyLevelChange', 'On any level change', 'Boolean')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (12, 'MinuteOffset', 'Minutes before or after', 'Integer')
GO
INSERT INTO [RuleTriggerDataTemplates] ([triggerTypeDataTemplateId], [dataName], [dataDescription], [dataType]) VALUES (13, 'TargetLevelChange', 'When the level reaches', 'Integer')
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (1, 1, 1)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (2, 2, 2)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (3, 2, 3)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (4, 2, 4)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (5, 3, 2)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (6, 3, 12)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (7, 4, 2)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (8, 4, 12)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (9, 5, 2)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (10, 5, 5)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (11, 5, 6)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (12, 6, 7)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (13, 6, 9)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (14, 6, 10)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (15, 6, 11)
GO
INSERT INTO [EventDataTemplates] ([eventDataTemplateId], [ruleTriggerTypeEventId], [triggerTypeDataTemplateId]) VALUES (16, 6, 13)
GO
