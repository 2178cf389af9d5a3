-- Schema of the scrutineering database on SQLite, the tables and columns of the Entity Framework
-- model (ScrutinusContext). One CREATE TABLE per entity: a new mapped property is a new column here.
-- Tables are named after the entity, pluralized (unless a map names it); a reference is a column
-- <Property>_Id; a many-to-many list is a table <Entity1><Entity2>s with <Entity>_Id columns.

CREATE TABLE [AgeGroups] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AgeGroupName] nvarchar,
    [ShortName] nvarchar
);

CREATE TABLE [Classes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClassLongName] nvarchar,
    [ClassShortName] nvarchar,
    [OrderWhenCombined] int NOT NULL
);

CREATE TABLE [ClimbUps] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ClimbupType] int NOT NULL,
    [Competition_Id] int,
    [Couple_Id] int,
    [NewClass_Id] int,
    FOREIGN KEY ([Competition_Id]) REFERENCES [Competitions] ([Id]),
    FOREIGN KEY ([Couple_Id]) REFERENCES [Couples] ([Id]),
    FOREIGN KEY ([NewClass_Id]) REFERENCES [Classes] ([Id])
);

CREATE TABLE [Competitions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DefaultCouplesPerHeat] int NOT NULL,
    [EndTime] datetime,
    [ExternalId] nvarchar,
    [CombinedExternalId] nvarchar,
    [FinalType] int NOT NULL,
    [MarkingType] int NOT NULL,
    [FirstRoundType] int NOT NULL,
    [Floor] nvarchar,
    [LastCyrofenDownload] datetime,
    [LastCyrofenUpload] datetime,
    [HasRankingPoints] bit NOT NULL,
    [CyrofenResultUploaded] bit NOT NULL,
    [LateEntriesAllowed] bit NOT NULL,
    [ResultSend] bit NOT NULL,
    [Canceled] bit NOT NULL,
    [PlaceOffset] int,
    [WinnerCertificateTemplate] nvarchar,
    [PlanedNumberOfRounds] int NOT NULL,
    [Visitors] int NOT NULL,
    [CyrofenJson] nvarchar,
    [CyrofenChecksum] nvarchar(40),
    [Report] nvarchar,
    [Stars] int NOT NULL,
    [StartTime] datetime,
    [ActualStartTime] datetime,
    [State] int NOT NULL,
    [FirstStartNumber] int NOT NULL,
    [Title] nvarchar,
    [WGFolderCode] nvarchar,
    [AgeGroup_Id] int,
    [Class_Id] int,
    [CombinedAgeGroup_Id] int,
    [CombinedClass_Id] int,
    [CompetitionType_Id] int,
    [CurrentRound_Id] int,
    [Event_Id] int,
    [ParentCompetition_Id] int,
    [Section_Id] int,
    FOREIGN KEY ([AgeGroup_Id]) REFERENCES [AgeGroups] ([Id]),
    FOREIGN KEY ([Class_Id]) REFERENCES [Classes] ([Id]),
    FOREIGN KEY ([CombinedAgeGroup_Id]) REFERENCES [AgeGroups] ([Id]),
    FOREIGN KEY ([CombinedClass_Id]) REFERENCES [Classes] ([Id]),
    FOREIGN KEY ([CompetitionType_Id]) REFERENCES [CompetitionTypes] ([Id]),
    FOREIGN KEY ([CurrentRound_Id]) REFERENCES [Rounds] ([Id]),
    FOREIGN KEY ([Event_Id]) REFERENCES [Events] ([Id]),
    FOREIGN KEY ([ParentCompetition_Id]) REFERENCES [Competitions] ([Id]),
    FOREIGN KEY ([Section_Id]) REFERENCES [Sections] ([Id])
);

CREATE TABLE [CompetitionTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [TypeString] nvarchar,
    [Federation] nvarchar,
    [IsFormation] bit NOT NULL,
    [IsJMD] bit NOT NULL,
    [CompetitionRule_Id] int,
    FOREIGN KEY ([CompetitionRule_Id]) REFERENCES [CompetitionRules] ([Id])
);

CREATE TABLE [CompetitionRules] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ChairmanRequired] bit NOT NULL,
    [AssosiateRequired] bit NOT NULL,
    [SupervisorRequired] bit NOT NULL
);

CREATE TABLE [JudgingComponents] (
    [Id] int NOT NULL,
    [Order] int NOT NULL,
    [Weight] float NOT NULL,
    [Code] nvarchar,
    [Description] nvarchar,
    PRIMARY KEY ([Id])
);

CREATE TABLE [Rounds] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [MarksNumberType] int NOT NULL,
    [Number] int NOT NULL,
    [MarksFrom] int,
    [MarksTo] int,
    [DrawingType] int,
    [CouplesPerHeat] int,
    [State] int NOT NULL,
    [MarksInputType] int NOT NULL,
    [IsRedanceRound] bit NOT NULL,
    [PlaceOffset] int NOT NULL,
    [MinimumPointsJs2] float NOT NULL,
    [MaximumPointsJs2] float NOT NULL,
    [Js3CutOffValue] float NOT NULL,
    [Intervall] float NOT NULL,
    [EjudgeEnabled] bit NOT NULL,
    [IsPublished] bit NOT NULL,
    [RoundType_Id] int,
    [Competition_Id] int NOT NULL,
    FOREIGN KEY ([RoundType_Id]) REFERENCES [RoundTypes] ([Id]),
    FOREIGN KEY ([Competition_Id]) REFERENCES [Competitions] ([Id]) ON DELETE CASCADE
);

CREATE TABLE [DanceInRounds] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [SortOrder] int NOT NULL,
    [IsSolo] bit NOT NULL,
    [Dance_Id] int,
    [Round_Id] int,
    FOREIGN KEY ([Dance_Id]) REFERENCES [Dances] ([Id]),
    FOREIGN KEY ([Round_Id]) REFERENCES [Rounds] ([Id])
);

CREATE TABLE [Dances] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DanceName] nvarchar,
    [ShortName] nvarchar,
    [WdsfCode] nvarchar,
    [DefaultOrder] int NOT NULL,
    [Section_Id] int,
    FOREIGN KEY ([Section_Id]) REFERENCES [Sections] ([Id])
);

CREATE TABLE [Sections] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [SectionName] nvarchar,
    [ShortName] nvarchar,
    [IsTeam] bit NOT NULL
);

CREATE TABLE [AgeGroupClassesMappings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [AgeGroup_Id] int,
    [Section_Id] int,
    FOREIGN KEY ([AgeGroup_Id]) REFERENCES [AgeGroups] ([Id]),
    FOREIGN KEY ([Section_Id]) REFERENCES [Sections] ([Id])
);

CREATE TABLE [Drawings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Heat] int NOT NULL,
    [DanceRound_Id] int,
    [Participant_Id] int,
    [Round_Id] int,
    FOREIGN KEY ([DanceRound_Id]) REFERENCES [DanceInRounds] ([Id]),
    FOREIGN KEY ([Participant_Id]) REFERENCES [Participants] ([Id]),
    FOREIGN KEY ([Round_Id]) REFERENCES [Rounds] ([Id])
);

CREATE TABLE [Participants] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Number] int NOT NULL,
    [State] int NOT NULL,
    [RegistrationFlag] int NOT NULL,
    [DisqualificationFlag] int NOT NULL,
    [WdsfApiStatus] int NOT NULL,
    [ExternalId] nvarchar,
    [WdsfId] nvarchar,
    [Star] int NOT NULL,
    [IsWinnerCouple] bit NOT NULL,
    [ClimbUp] bit NOT NULL,
    [OriginalPoints] int,
    [OriginalPlacings] int,
    [NewPoints] int,
    [NewPlacings] int,
    [TargetPoints] int,
    [TargetPlacings] int,
    [MinimumPoints] int,
    [PlacingsUpto] int,
    [TimeStampLastPointUpdate] datetime,
    [PlaceFrom] int,
    [PlaceTo] int,
    [PlaceFromOwnCompetition] int,
    [PlaceToOwnCompetition] int,
    [Points] float NOT NULL,
    [RankingPoints] int,
    [AgeGroup_Id] int,
    [Class_Id] int,
    [Competition_Id] int NOT NULL,
    [Couple_Id] int NOT NULL,
    [NewClass_Id] int,
    [QualifiedRound_Id] int,
    [Startbuch_Id] int,
    [TargetClass_Id] int,
    FOREIGN KEY ([AgeGroup_Id]) REFERENCES [AgeGroups] ([Id]),
    FOREIGN KEY ([Class_Id]) REFERENCES [Classes] ([Id]),
    FOREIGN KEY ([Competition_Id]) REFERENCES [Competitions] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Couple_Id]) REFERENCES [Couples] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([NewClass_Id]) REFERENCES [Classes] ([Id]),
    FOREIGN KEY ([QualifiedRound_Id]) REFERENCES [Rounds] ([Id]),
    FOREIGN KEY ([Startbuch_Id]) REFERENCES [Startbuches] ([Id]),
    FOREIGN KEY ([TargetClass_Id]) REFERENCES [Classes] ([Id])
);

CREATE TABLE [Couples] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [FirstMan] nvarchar,
    [LastMan] nvarchar,
    [FirstWoman] nvarchar,
    [LastWoman] nvarchar,
    [MINMan] nvarchar,
    [MINWoman] nvarchar,
    [WdsfIdMan] nvarchar,
    [WdsfIdWoman] nvarchar,
    [Country] nvarchar,
    [Country2] nvarchar,
    [ExternalId] nvarchar,
    [WdsfCoupleId] nvarchar,
    [Region] nvarchar,
    [IsTeam] bit NOT NULL,
    [IsSingle] bit NOT NULL,
    [Athlete_Id_Man] nvarchar,
    [Athlete_Id_Woman] nvarchar,
    [Team_Id] nvarchar,
    [Long_TV_Name_Man] nvarchar,
    [Long_TV_Name_Woman] nvarchar,
    [Short_TV_Name_Man] nvarchar,
    [Short_TV_Name_Woman] nvarchar,
    [NOC_Code_Man] nvarchar,
    [NOC_Code_Woman] nvarchar,
    [NumberInEvent] int,
    [WdsfApiStatus] int NOT NULL,
    [IsReadOnly] bit NOT NULL,
    [TeamName] nvarchar,
    [Theme] nvarchar,
    [Trainer] nvarchar,
    [Discriminator] nvarchar(128) NOT NULL
);

CREATE TABLE [Startbuches] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [OriginalPoints] int NOT NULL,
    [Points] int NOT NULL,
    [TargetPoints] int NOT NULL,
    [OriginalPlacings] int NOT NULL,
    [Placings] int NOT NULL,
    [TargetPlacings] int NOT NULL,
    [MinimumPoints] int NOT NULL,
    [PlacingsUpto] int NOT NULL,
    [Sylabus] bit NOT NULL,
    [PrintLaufzettel] bit NOT NULL,
    [Blocked] bit NOT NULL,
    [IsSelfGenerated] bit NOT NULL,
    [BlockedDate] datetime,
    [AgeGroup_Id] int,
    [Class_Id] int,
    [Couple_Id] int,
    [NextClass_Id] int,
    [Section_Id] int,
    FOREIGN KEY ([AgeGroup_Id]) REFERENCES [AgeGroups] ([Id]),
    FOREIGN KEY ([Class_Id]) REFERENCES [Classes] ([Id]),
    FOREIGN KEY ([Couple_Id]) REFERENCES [Couples] ([Id]),
    FOREIGN KEY ([NextClass_Id]) REFERENCES [Classes] ([Id]),
    FOREIGN KEY ([Section_Id]) REFERENCES [Sections] ([Id])
);

CREATE TABLE [People] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [FirstName] nvarchar,
    [LastName] nvarchar,
    [Gender] int NOT NULL,
    [Nationality] nvarchar,
    [Team_Id] int,
    FOREIGN KEY ([Team_Id]) REFERENCES [Couples] ([Id])
);

CREATE TABLE [Markings] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Mark] int NOT NULL,
    [Mark20] float NOT NULL,
    [MarkA] float NOT NULL,
    [MarkB] float NOT NULL,
    [MarkC] float NOT NULL,
    [MarkD] float NOT NULL,
    [MarkE] float NOT NULL,
    [MarkingComponent] int NOT NULL,
    [HasError] bit NOT NULL,
    [Created] datetime NOT NULL,
    [Dance_Id] int,
    [Judge_Id] int NOT NULL,
    [Participant_Id] int NOT NULL,
    [Round_Id] int NOT NULL,
    FOREIGN KEY ([Dance_Id]) REFERENCES [Dances] ([Id]),
    FOREIGN KEY ([Judge_Id]) REFERENCES [Official] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Participant_Id]) REFERENCES [Participants] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Round_Id]) REFERENCES [Rounds] ([Id]) ON DELETE CASCADE
);

CREATE TABLE [Official] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Sign] nvarchar(10) NOT NULL,
    [Firstname] nvarchar(50),
    [Lastname] nvarchar(50),
    [Country] nvarchar(100),
    [Region] nvarchar,
    [PinCode] nvarchar,
    [MIN] int,
    [DeviceName] nvarchar,
    [ExternalId] nvarchar(50),
    [WdsfId] nvarchar(50),
    [Licenses] nvarchar,
    [DefaultLanguage] int NOT NULL,
    [WdsfApiStatus] int NOT NULL,
    [Gender] nvarchar(10),
    [Nationality_Id] int,
    FOREIGN KEY ([Nationality_Id]) REFERENCES [CountryCodes] ([Id])
);

CREATE TABLE [CountryCodes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [LongName] nvarchar,
    [IocCode] nvarchar
);

CREATE TABLE [OfficialInCompetitions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ExternalId] nvarchar,
    [WdsfId] nvarchar,
    [Competition_Id] int NOT NULL,
    [Official_Id] int NOT NULL,
    [Role_Id] int,
    FOREIGN KEY ([Competition_Id]) REFERENCES [Competitions] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Official_Id]) REFERENCES [Official] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Role_Id]) REFERENCES [Roles] ([Id])
);

CREATE TABLE [Roles] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [RoleLong] nvarchar,
    [RoleShort] nvarchar
);

CREATE TABLE [Qualifieds] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Sum] int NOT NULL,
    [Points] float NOT NULL,
    [PlaceFrom] int,
    [PlaceTo] int,
    [QualifiedNextRound] bit NOT NULL,
    [Participant_Id] int NOT NULL,
    [Round_Id] int NOT NULL,
    FOREIGN KEY ([Participant_Id]) REFERENCES [Participants] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Round_Id]) REFERENCES [Rounds] ([Id]) ON DELETE CASCADE
);

CREATE TABLE [EjudgeDatas] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DeviceId] nvarchar,
    [Flags] int NOT NULL,
    [Judge_Id] int,
    [Round_Id] int,
    FOREIGN KEY ([Judge_Id]) REFERENCES [Official] ([Id]),
    FOREIGN KEY ([Round_Id]) REFERENCES [Rounds] ([Id])
);

CREATE TABLE [Coordinates] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [X1] float NOT NULL,
    [Y1] float NOT NULL,
    [X2] float NOT NULL,
    [Y2] float NOT NULL,
    [EjudgeData_Id] int,
    FOREIGN KEY ([EjudgeData_Id]) REFERENCES [EjudgeDatas] ([Id])
);

CREATE TABLE [RoundTypes] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [IsFinal] bit NOT NULL,
    [HasDrawing] bit NOT NULL,
    [Name] nvarchar,
    [AllowedMarkingTypes] nvarchar
);

CREATE TABLE [DancesInCompetitions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [DanceOrder] int NOT NULL,
    [IsSolo] bit NOT NULL,
    [Competition_Id] int,
    [Dance_Id] int,
    FOREIGN KEY ([Competition_Id]) REFERENCES [Competitions] ([Id]),
    FOREIGN KEY ([Dance_Id]) REFERENCES [Dances] ([Id])
);

CREATE TABLE [Events] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Title] nvarchar(500) NOT NULL,
    [Place] nvarchar(150),
    [Organizer] nvarchar(250),
    [Executor] nvarchar,
    [Federation] nvarchar(150),
    [DateFrom] datetime,
    [DateTo] datetime,
    [RuleName] nvarchar,
    [CyrofenDownloadDataValid] bit NOT NULL
);

CREATE TABLE [JudgingSheetDatas] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [FileName] nvarchar,
    [Competition_Id] int,
    FOREIGN KEY ([Competition_Id]) REFERENCES [Competitions] ([Id])
);

CREATE TABLE [ClimbUpTables] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [LTV] nvarchar,
    [Points] int NOT NULL,
    [Placings] int NOT NULL,
    [MinimumPlace] int NOT NULL,
    [MinPoints] int NOT NULL,
    [AgeGroup_Id] int,
    [Class_Id] int,
    [Section_Id] int,
    [TargetClass_Id] int,
    FOREIGN KEY ([AgeGroup_Id]) REFERENCES [AgeGroups] ([Id]),
    FOREIGN KEY ([Class_Id]) REFERENCES [Classes] ([Id]),
    FOREIGN KEY ([Section_Id]) REFERENCES [Sections] ([Id]),
    FOREIGN KEY ([TargetClass_Id]) REFERENCES [Classes] ([Id])
);

CREATE TABLE [CyrofenLicenseHolders] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [CyrofenId] nvarchar,
    [LicensesAsString] nvarchar
);

CREATE TABLE [DrawingType] (
    [Id] int NOT NULL,
    [DrawingName] nvarchar(50) NOT NULL,
    PRIMARY KEY ([Id])
);

CREATE TABLE [LogEntries] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [LogLevel] int NOT NULL,
    [TimeStamp] datetime NOT NULL,
    [Message] nvarchar,
    [StackTrace] nvarchar
);

CREATE TABLE [Parameters] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] nvarchar,
    [Value] nvarchar
);

CREATE TABLE [Printers] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [Name] nvarchar,
    [PrintQueueName] nvarchar,
    [InputBin] nvarchar
);

CREATE TABLE [PrintReportDefinitions] (
    [Id] INTEGER PRIMARY KEY AUTOINCREMENT,
    [ReportName] nvarchar,
    [PrintReportType] nvarchar,
    [PrintCollectionType] int NOT NULL,
    [Copies] int NOT NULL,
    [Printer_Id] int,
    FOREIGN KEY ([Printer_Id]) REFERENCES [Printers] ([Id])
);

CREATE TABLE [CompetitionTypeJudgingComponents] (
    [CompetitionType_Id] int NOT NULL,
    [JudgingComponent_Id] int NOT NULL,
    PRIMARY KEY ([CompetitionType_Id], [JudgingComponent_Id]),
    FOREIGN KEY ([CompetitionType_Id]) REFERENCES [CompetitionTypes] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([JudgingComponent_Id]) REFERENCES [JudgingComponents] ([Id]) ON DELETE CASCADE
);

CREATE TABLE [AgeGroupClassesMappingClasses] (
    [AgeGroupClassesMapping_Id] int NOT NULL,
    [Class_Id] int NOT NULL,
    PRIMARY KEY ([AgeGroupClassesMapping_Id], [Class_Id]),
    FOREIGN KEY ([AgeGroupClassesMapping_Id]) REFERENCES [AgeGroupClassesMappings] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Class_Id]) REFERENCES [Classes] ([Id]) ON DELETE CASCADE
);

CREATE TABLE [RoleOfficials] (
    [Role_Id] int NOT NULL,
    [Official_Id] int NOT NULL,
    PRIMARY KEY ([Role_Id], [Official_Id]),
    FOREIGN KEY ([Role_Id]) REFERENCES [Roles] ([Id]) ON DELETE CASCADE,
    FOREIGN KEY ([Official_Id]) REFERENCES [Official] ([Id]) ON DELETE CASCADE
);
-- Built-in rows the program refers to by Id (RoundTypes: DataModel.RoundTypes; DrawingType: the drawer that
-- DefineHeatViewModel picks; Roles: BuiltInRoleType and the TPS import). AllowedMarkingTypes lists DataModel.MarkingTypes values.
INSERT INTO [RoundTypes] ([Id], [Name], [IsFinal], [HasDrawing], [AllowedMarkingTypes]) VALUES
    (1, 'Round', 0, 1, '1,24,3,4'),
    (2, 'Redance', 0, 1, '1,24,3,4'),
    (3, 'Second first round', 0, 1, '1,24,3,4'),
    (4, 'Final', 1, 1, '2,3,4'),
    (5, 'A/B Final', 1, 1, '2,3,4'),
    (6, 'A/B/C Final', 1, 1, '2,3,4'),
    (7, 'Stichrunde', 0, 1, '1,24,3,4');

INSERT INTO [DrawingType] ([Id], [DrawingName]) VALUES
    (1, 'Random'),
    (2, 'By number'),
    (3, 'Grand Slam');

INSERT INTO [Roles] ([Id], [RoleLong], [RoleShort]) VALUES
    (1, 'Adjudicator', 'ADJ'),
    (2, 'Chairman', 'CH'),
    (3, 'Scrutineer', 'SC'),
    (4, 'Associate', 'AS'),
    (5, 'Speaker', 'SP');

-- Rows the TPS import refers to by Id: its dance codes (1-5 standard, 6-10 latin, as the CYROFEN judging
-- sheets split them), competition type 1, and the age group and class it falls back to.
INSERT INTO [Sections] ([Id], [SectionName], [ShortName], [IsTeam]) VALUES
    (1, 'Standard', 'Std', 0),
    (2, 'Latin', 'Lat', 0);

INSERT INTO [Dances] ([Id], [DanceName], [ShortName], [DefaultOrder], [Section_Id]) VALUES
    (1, 'Slow Waltz', 'LW', 1, 1),
    (2, 'Tango', 'T', 2, 1),
    (3, 'Viennese Waltz', 'WW', 3, 1),
    (4, 'Slow Foxtrot', 'SL', 4, 1),
    (5, 'Quickstep', 'Q', 5, 1),
    (6, 'Samba', 'S', 6, 2),
    (7, 'Cha Cha Cha', 'CC', 7, 2),
    (8, 'Rumba', 'R', 8, 2),
    (9, 'Paso Doble', 'PD', 9, 2),
    (10, 'Jive', 'J', 10, 2);

INSERT INTO [CompetitionTypes] ([Id], [TypeString], [IsFormation], [IsJMD]) VALUES
    (1, 'Competition', 0, 0);

INSERT INTO [AgeGroups] ([Id], [AgeGroupName], [ShortName]) VALUES
    (7, 'Adult', 'Adult');

-- Classes 1-7 as the check-in barcode numbers them (0 on a booklet is class 7, none), 8 the TPS import's fallback.
INSERT INTO [Classes] ([Id], [ClassLongName], [ClassShortName], [OrderWhenCombined]) VALUES
    (1, 'H', 'H', 1),
    (2, 'S', 'S', 2),
    (3, 'A', 'A', 3),
    (4, 'B', 'B', 4),
    (5, 'B+', 'B+', 5),
    (6, 'C', 'C', 6),
    (7, '-', '-', 7),
    (8, 'Other', 'Other', 0);

-- The WDSF's member countries: a couple's country is chosen by its long name and exported as its IOC code.
INSERT INTO [CountryCodes] ([LongName], [IocCode]) VALUES
    ('Andorra', 'AND'),
    ('Argentina', 'ARG'),
    ('Armenia', 'ARM'),
    ('Australia', 'AUS'),
    ('Austria', 'AUT'),
    ('Azerbaijan', 'AZE'),
    ('Belarus', 'BLR'),
    ('Belgium', 'BEL'),
    ('Bosnia and Herzegovina', 'BIH'),
    ('Brazil', 'BRA'),
    ('Bulgaria', 'BUL'),
    ('Canada', 'CAN'),
    ('Chile', 'CHI'),
    ('China', 'CHN'),
    ('Chinese Taipei', 'TPE'),
    ('Colombia', 'COL'),
    ('Costa Rica', 'CRC'),
    ('Croatia', 'CRO'),
    ('Cuba', 'CUB'),
    ('Cyprus', 'CYP'),
    ('Czech Republic', 'CZE'),
    ('Denmark', 'DEN'),
    ('Dominican Republic', 'DOM'),
    ('Ecuador', 'ECU'),
    ('Egypt', 'EGY'),
    ('Estonia', 'EST'),
    ('Finland', 'FIN'),
    ('France', 'FRA'),
    ('Georgia', 'GEO'),
    ('Germany', 'GER'),
    ('Great Britain', 'GBR'),
    ('Greece', 'GRE'),
    ('Hong Kong', 'HKG'),
    ('Hungary', 'HUN'),
    ('Iceland', 'ISL'),
    ('India', 'IND'),
    ('Indonesia', 'INA'),
    ('Iran', 'IRI'),
    ('Ireland', 'IRL'),
    ('Israel', 'ISR'),
    ('Italy', 'ITA'),
    ('Japan', 'JPN'),
    ('Jordan', 'JOR'),
    ('Kazakhstan', 'KAZ'),
    ('Korea', 'KOR'),
    ('Kyrgyzstan', 'KGZ'),
    ('Latvia', 'LAT'),
    ('Lebanon', 'LBN'),
    ('Liechtenstein', 'LIE'),
    ('Lithuania', 'LTU'),
    ('Luxembourg', 'LUX'),
    ('Macau', 'MAC'),
    ('Malaysia', 'MAS'),
    ('Malta', 'MLT'),
    ('Mexico', 'MEX'),
    ('Moldova', 'MDA'),
    ('Monaco', 'MON'),
    ('Mongolia', 'MGL'),
    ('Montenegro', 'MNE'),
    ('Morocco', 'MAR'),
    ('Nepal', 'NEP'),
    ('Netherlands', 'NED'),
    ('New Zealand', 'NZL'),
    ('North Macedonia', 'MKD'),
    ('Norway', 'NOR'),
    ('Pakistan', 'PAK'),
    ('Panama', 'PAN'),
    ('Paraguay', 'PAR'),
    ('Peru', 'PER'),
    ('Philippines', 'PHI'),
    ('Poland', 'POL'),
    ('Portugal', 'POR'),
    ('Puerto Rico', 'PUR'),
    ('Romania', 'ROU'),
    ('Russia', 'RUS'),
    ('San Marino', 'SMR'),
    ('Serbia', 'SRB'),
    ('Singapore', 'SGP'),
    ('Slovakia', 'SVK'),
    ('Slovenia', 'SLO'),
    ('South Africa', 'RSA'),
    ('Spain', 'ESP'),
    ('Sri Lanka', 'SRI'),
    ('Sweden', 'SWE'),
    ('Switzerland', 'SUI'),
    ('Thailand', 'THA'),
    ('Tunisia', 'TUN'),
    ('Turkey', 'TUR'),
    ('Ukraine', 'UKR'),
    ('United States', 'USA'),
    ('Uruguay', 'URU'),
    ('Uzbekistan', 'UZB'),
    ('Venezuela', 'VEN'),
    ('Vietnam', 'VIE');
