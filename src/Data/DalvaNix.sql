-- DalvaNix: the tables and procedures the program uses in the practice database (SQL Server).
-- Run it once on a database that lacks them: sqlcmd -S <server> -d <database> -i src/Data/DalvaNix.sql

-- Predefined SMS texts (HandleData.LoadSMSTextsPredef, SaveTextPredef)
CREATE TABLE sms_texts (
    smstxt_cod   int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    smstxt_nome  nvarchar(100) NOT NULL,
    smstxt_testo nvarchar(918) NOT NULL
);
GO

-- Recipient lists: qry_select is the list's own SELECT, run by p_exec_drarotec_command
CREATE TABLE queries (
    qry_id     smallint IDENTITY(1,1) NOT NULL PRIMARY KEY,
    qry_nome   nvarchar(100) NOT NULL,
    qry_select nvarchar(max) NOT NULL
);
GO

-- Each SMS sent (Messaggio.GetInsertRowCmd)
CREATE TABLE messaggi (
    msg_cod           int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    msg_tipo          smallint NOT NULL,
    msg_descr         nvarchar(255) NOT NULL,
    msg_data          datetime NOT NULL,
    msg_mitt_descr    nvarchar(255) NOT NULL,
    msg_mitt_cod      nvarchar(255) NOT NULL,
    msg_mitt_tipo     smallint NOT NULL,
    msg_dest_descr    nvarchar(255) NOT NULL,
    msg_dest_cod      nvarchar(255) NOT NULL,
    msg_dest_tipo     smallint NOT NULL,
    msg_ric_ritorno   tinyint NOT NULL,
    msg_dest_cell     nvarchar(255) NOT NULL,
    msg_prot_tipo     smallint NOT NULL,
    msg_prot_versione nvarchar(255) NOT NULL
);
GO

-- The text of each SMS sent, with its case (AllegatoSMS.GetInsertRowCmd)
CREATE TABLE msg_allegati (
    msg_all_cod   int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    msg_all_descr nvarchar(918) NOT NULL,
    msg_cod       int NOT NULL REFERENCES messaggi (msg_cod),
    pra_cod       nvarchar(36) NOT NULL
);
GO

-- The mobile numbers of each case; cell may hold several numbers separated by spaces
CREATE TABLE cellulari_pratica (
    pra_cod nvarchar(36) NOT NULL,
    nome    nvarchar(255) NOT NULL,
    cell    nvarchar(255) NOT NULL
);
GO

-- The numbers of a case (HandleData.LoadCellulariPratica)
CREATE PROCEDURE p_cellulari_pratica
    @PRA_COD_KNOWN nvarchar(36)
AS
BEGIN
    SET NOCOUNT ON;
    SELECT nome, cell FROM cellulari_pratica WHERE pra_cod = @PRA_COD_KNOWN;
END
GO

-- Runs the SELECT of list @id (HandleData.ExecSelectedQuery); @bOk = 1 when it ran
CREATE PROCEDURE p_exec_drarotec_command
    @bOk bit OUTPUT,
    @ErrorMessage nvarchar(4000) OUTPUT,
    @id smallint
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @select nvarchar(max);
    SET @bOk = 0;
    SET @ErrorMessage = N'';

    SELECT @select = qry_select FROM queries WHERE qry_id = @id;
    IF @select IS NULL
    BEGIN
        SET @ErrorMessage = N'Lista inesistente: ' + CAST(@id AS nvarchar(6));
        RETURN;
    END

    BEGIN TRY
        EXEC sp_executesql @select;
        SET @bOk = 1;
    END TRY
    BEGIN CATCH
        SET @ErrorMessage = ERROR_MESSAGE();
    END CATCH
END
GO
