-- Stand-in host's own tables and sample content (not the host's real schema).
CREATE TABLE mp_Modules (ModuleID INTEGER PRIMARY KEY, ModuleGuid TEXT NOT NULL, SiteID INTEGER NOT NULL, PageID INTEGER NOT NULL,
  ModuleTitle TEXT NOT NULL, FeatureName TEXT NOT NULL, ControlSrc TEXT NOT NULL);
CREATE TABLE mp_ModuleSettings (ModuleID INTEGER NOT NULL, SettingName TEXT NOT NULL, SettingValue TEXT, PRIMARY KEY (ModuleID, SettingName));
CREATE TABLE mp_ContentMeta (ModuleGuid TEXT NOT NULL, Name TEXT NOT NULL, Content TEXT);
CREATE TABLE mp_FriendlyUrls (PageGuid TEXT NOT NULL, FriendlyUrl TEXT NOT NULL, RealUrl TEXT);

INSERT INTO mp_Modules VALUES (1, '6d1c0c52-2b8e-4a53-9a8e-0f4c7b1e0001', 1, 1, 'Video', 'Video', 'VideoClip/VideoModule.ascx');
INSERT INTO mp_Modules VALUES (2, '6d1c0c52-2b8e-4a53-9a8e-0f4c7b1e0002', 1, 1, 'Video list', 'Video', 'VideoClip/VideoModule.ascx');
INSERT INTO mp_ModuleSettings VALUES (2, 'UseListSetting', 'true'), (2, 'UseDropDownListSetting', 'true');
INSERT INTO mp_ContentMeta VALUES ('6d1c0c52-2b8e-4a53-9a8e-0f4c7b1e0001', 'keywords', 'video'), ('6d1c0c52-2b8e-4a53-9a8e-0f4c7b1e0002', 'keywords', 'video list');
INSERT INTO mp_FriendlyUrls VALUES ('6d1c0c52-2b8e-4a53-9a8e-0f4c7b1e0001', 'video', 'Default.aspx?pageid=1'), ('6d1c0c52-2b8e-4a53-9a8e-0f4c7b1e0002', 'video-list', 'Default.aspx?pageid=1');
