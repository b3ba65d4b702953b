-- Update 11.2.2.1: the version of the database follows the script.
IF OBJECT_ID (N'ae_overig', N'U') IS NOT NULL UPDATE ae_overig SET versiondb = 110202001 ELSE UPDATE overig SET versiondb = 110202001
GO
