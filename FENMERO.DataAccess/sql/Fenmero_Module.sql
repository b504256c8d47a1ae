-- Table Fenmero_Module and the stored procedures that FENMERO.BusinessRule.Fenmero_Module calls.
CREATE TABLE Fenmero_Module
(
    ModuleID nvarchar(50) NOT NULL PRIMARY KEY,
    ModuleName nvarchar(100) NULL,
    Flag nvarchar(50) NULL,
    IsShowInMenu bit NULL
)
GO

CREATE PROCEDURE usp_Fenmero_Module_Insert
    @Flag nvarchar(50),
    @IsShowInMenu bit,
    @ModuleID nvarchar(50),
    @ModuleName nvarchar(100)
AS
    INSERT INTO Fenmero_Module (ModuleID, ModuleName, Flag, IsShowInMenu)
    VALUES (@ModuleID, @ModuleName, @Flag, @IsShowInMenu)
GO

CREATE PROCEDURE usp_Fenmero_Module_Update
    @Flag nvarchar(50),
    @IsShowInMenu bit,
    @ModuleID nvarchar(50),
    @ModuleName nvarchar(100)
AS
    UPDATE Fenmero_Module
    SET ModuleName = @ModuleName, Flag = @Flag, IsShowInMenu = @IsShowInMenu
    WHERE ModuleID = @ModuleID
GO

CREATE PROCEDURE usp_Fenmero_Module_Delete
    @ModuleID nvarchar(50)
AS
    DELETE FROM Fenmero_Module WHERE ModuleID = @ModuleID
GO

CREATE PROCEDURE usp_Fenmero_Module_SelectOne
    @ModuleID nvarchar(50)
AS
    SELECT ModuleID, ModuleName, Flag, IsShowInMenu FROM Fenmero_Module WHERE ModuleID = @ModuleID
GO

CREATE PROCEDURE usp_Fenmero_Module_SelectAll
AS
    SELECT ModuleID, ModuleName, Flag, IsShowInMenu FROM Fenmero_Module
GO

CREATE PROCEDURE usp_Fenmero_Module_Select
    @Flag nvarchar(50) = NULL,
    @IsShowInMenu bit = NULL,
    @ModuleID nvarchar(50) = NULL,
    @ModuleName nvarchar(100) = NULL
AS
    SELECT ModuleID, ModuleName, Flag, IsShowInMenu FROM Fenmero_Module
    WHERE (@Flag IS NULL OR Flag = @Flag)
      AND (@IsShowInMenu IS NULL OR IsShowInMenu = @IsShowInMenu)
      AND (@ModuleID IS NULL OR ModuleID = @ModuleID)
      AND (@ModuleName IS NULL OR ModuleName = @ModuleName)
GO
