-- Runs after the last update script; rights for the application's database user.
GRANT EXECUTE TO [#USER#]
GO
