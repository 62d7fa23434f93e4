CREATE TABLE seltaTec_VideoClip (
  Guid TEXT NOT NULL PRIMARY KEY,
  ModuleID INTEGER NOT NULL,
  Name TEXT NOT NULL,
  VideoURL TEXT NOT NULL,
  ImageURL TEXT NOT NULL DEFAULT '',
  Description TEXT,
  IsPublished INTEGER NOT NULL,
  CreatedUtc INTEGER NOT NULL
);
CREATE INDEX IX_seltaTec_VideoClip_ModuleID ON seltaTec_VideoClip (ModuleID, CreatedUtc);
