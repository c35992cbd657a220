-- Tables and the view that the SQL in src/WebServices names (T-SQL for SQL Server).
-- Plain statements, one per semicolon, no GO. Comments never hold a semicolon.
--
-- he_mandant: one row per mandator (read by he_login, MAT, ClientManager, never written).
-- LDAP_PREFIX is read with (string)ExecuteScalar (he_login.asmx.cs:624).
CREATE TABLE he_mandant (
    Mandant nvarchar(50) NOT NULL,
    LDAP_PFAD nvarchar(255) NOT NULL,
    LDAP_PREFIX nvarchar(20) NOT NULL,
    DefaultDomain nvarchar(255) NOT NULL,
    Store nvarchar(1024) NOT NULL,
    ResourceStore nvarchar(1024) NOT NULL,
    PRIMARY KEY (Mandant)
);

-- he_customer: one row per customer (contract). Kunde = LDAP_PREFIX + counter.
-- Read with GetInt32: LockState (MAT:715), MAX_USER_MAILBOXES (MAT:402,990),
-- MAX_DOMAINS_NEW and MAX_DOMAINS_ADOPT (DV_WebServices:711,749,807,820), so these are int NOT NULL.
-- he_login's INSERT (he_login.asmx.cs:630) gives neither MAX_DOMAINS_ADOPT nor IsDeleted nor DeletedAt: defaults.
-- MAX_SHAREPOINT_USER may be NULL (SharePointWebService.cs:416 checks DBNull).
CREATE TABLE he_customer (
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    Beschreibung nvarchar(255) NULL,
    Fremdkundennummer nvarchar(100) NULL,
    LockState int NOT NULL DEFAULT 0,
    AllowBatch bit NOT NULL DEFAULT 1,
    LockDate datetime NULL,
    MAX_SHAREPOINT int NOT NULL DEFAULT 0,
    MAX_USER_MAILBOXES int NOT NULL DEFAULT 0,
    MAX_RESOURCE_MAILBOXES int NOT NULL DEFAULT 0,
    MAX_DISTRIBUTION_LISTS int NOT NULL DEFAULT 0,
    MAX_CONTACTS int NOT NULL DEFAULT 0,
    MAX_DOMAINS_NEW int NOT NULL DEFAULT 0,
    MAX_DOMAINS_ADOPT int NOT NULL DEFAULT 0,
    MAX_SHAREPOINT_USER int NULL DEFAULT 0,
    ContractOwner nvarchar(100) NULL,
    IsDeleted bit NOT NULL DEFAULT 0,
    DeletedAt datetime NULL,
    PRIMARY KEY (Mandant, Kunde)
);

-- he_user: customer admins, MAT operators and contract managers (Role).
-- FailedLogins is bound as BigInt on INSERT (he_login.asmx.cs:568) but read with
-- GetInt32 (MasterAdminToolWebService.cs:1051): int. FailedLogins=FailedLogins+1 needs NOT NULL.
-- User ids are unique per mandator (he_login IsUserIdUnique).
CREATE TABLE he_user (
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    Name nvarchar(100) NOT NULL,
    Password nvarchar(100) NULL,
    Nachname nvarchar(100) NULL,
    Vorname nvarchar(100) NULL,
    MobilePhone nvarchar(50) NULL,
    EMail nvarchar(255) NULL,
    Role int NOT NULL DEFAULT 0,
    HasLoggedIn bit NOT NULL DEFAULT 0,
    FailedLogins int NOT NULL DEFAULT 0,
    PRIMARY KEY (Mandant, Name)
);

-- he_customeraddress: CustAddressID generated (no INSERT gives it).
CREATE TABLE he_customeraddress (
    CustAddressID int IDENTITY(1,1) NOT NULL,
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    Strasse nvarchar(255) NULL,
    PLZ nvarchar(20) NULL,
    Ort nvarchar(100) NULL,
    Telefon nvarchar(50) NULL,
    Fax nvarchar(50) NULL,
    Title nvarchar(100) NULL,
    Company nvarchar(255) NULL,
    PRIMARY KEY (CustAddressID)
);

-- he_contract_boxes: mailbox contingents per type (Basic, Premium, Professional).
-- ClientManager updates them by Mandant, Kunde, Mailbox_Type and expects one row each.
CREATE TABLE he_contract_boxes (
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    Mailbox_Type nvarchar(50) NOT NULL,
    Max_Number int NOT NULL DEFAULT 0,
    Is_Archiving_Checked bit NOT NULL DEFAULT 0,
    Is_Blackberry_Checked bit NOT NULL DEFAULT 0,
    PRIMARY KEY (Mandant, Kunde, Mailbox_Type)
);

-- he_customerdomain: CustDomainID generated and must stay the FIRST column
-- (SharePointWebService.cs:494 reads SELECT * with GetInt32(0)). DomainOrigin is bound as byte
-- (1 = adopted, 2 = created) and is not given by he_login's INSERT. handle1-4 are only written by DV_Dopoly.
CREATE TABLE he_customerdomain (
    CustDomainID int IDENTITY(1,1) NOT NULL,
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    DomainName nvarchar(255) NOT NULL,
    DomainType nvarchar(20) NULL,
    Anrede nvarchar(50) NULL,
    Vorname nvarchar(100) NULL,
    Nachname nvarchar(100) NULL,
    Strasse nvarchar(255) NULL,
    PLZ nvarchar(20) NULL,
    Ort nvarchar(100) NULL,
    Telefon nvarchar(50) NULL,
    EMail nvarchar(255) NULL,
    RegistrierungsDatum datetime NULL,
    AuftragsDatum datetime NULL,
    Status nvarchar(50) NULL,
    DomainOrigin tinyint NULL,
    ARecord nvarchar(255) NULL,
    MXRecords nvarchar(1024) NULL,
    handle1 nvarchar(100) NULL,
    handle2 nvarchar(100) NULL,
    handle3 nvarchar(100) NULL,
    handle4 nvarchar(100) NULL,
    PRIMARY KEY (CustDomainID)
);

-- he_resourcetype: ResTypeID generated (ORDER BY ResTypeID, INSERT without it).
CREATE TABLE he_resourcetype (
    ResTypeID int IDENTITY(1,1) NOT NULL,
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    ResourceType nvarchar(100) NOT NULL,
    Description nvarchar(255) NULL,
    PRIMARY KEY (ResTypeID)
);

-- he_sharepointalias: CustDomainId must be the column with ordinal 3
-- (SharePointWebService.cs:161 reads SELECT * with GetInt32(3)).
CREATE TABLE he_sharepointalias (
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    SharepointSiteId nvarchar(255) NOT NULL,
    CustDomainId int NOT NULL,
    PRIMARY KEY (Mandant, Kunde, SharepointSiteId)
);

-- he_msisdn: mobile numbers of the mobile operator. ComPro24State is bound as byte
-- (0 unbound, 1 bound, 2 deleted), TechnicalState as int (0 n/a .. 4 cancelled),
-- MailboxCount is read with GetInt32 (ActivationWebService.cs:278).
-- Mandator and Customer are NULL while the number is unbound.
CREATE TABLE he_msisdn (
    MSISDN nvarchar(50) NOT NULL,
    Password nvarchar(50) NULL,
    MailboxCount int NOT NULL DEFAULT 0,
    ComPro24State tinyint NOT NULL DEFAULT 0,
    TechnicalState int NOT NULL DEFAULT 0,
    Date datetime NULL,
    Mandator nvarchar(50) NULL,
    Customer nvarchar(50) NULL,
    Provider nvarchar(100) NULL,
    UpdateDate datetime NULL,
    PRIMARY KEY (MSISDN)
);

-- he_customer_history: only read (MAT GetStatistics, SELECT * by Mandant and Kunde).
-- Columns beyond Mandant and Kunde are not visible in the code and are a guess.
CREATE TABLE he_customer_history (
    HistoryID int IDENTITY(1,1) NOT NULL,
    Mandant nvarchar(50) NOT NULL,
    Kunde nvarchar(50) NOT NULL,
    ChangeDate datetime NULL,
    MAX_USER_MAILBOXES int NULL,
    LockState int NULL,
    Remark nvarchar(1024) NULL,
    PRIMARY KEY (HistoryID)
);

-- company: company_id by companyname (= he_customer.Mandant), read with (int)ExecuteScalar
-- in he_contact and he_DistributionList.
CREATE TABLE company (
    company_id int NOT NULL,
    companyname nvarchar(100) NOT NULL,
    PRIMARY KEY (company_id)
);

-- he_settings_control: UI texts (he_control.Set). Sizes from the adapter parameters.
CREATE TABLE he_settings_control (
    Sprache nvarchar(50) NOT NULL,
    Page nvarchar(255) NOT NULL,
    Control nvarchar(255) NOT NULL,
    Property nvarchar(255) NOT NULL,
    Inhalt nvarchar(1024) NULL,
    Mandant nvarchar(50) NOT NULL,
    PRIMARY KEY (Sprache, Page, Control, Property, Mandant)
);

-- he_control: the controls and properties that have texts (only read).
CREATE TABLE he_control (
    Control nvarchar(255) NOT NULL,
    Property nvarchar(255) NOT NULL,
    PRIMARY KEY (Control, Property)
);

-- he_links: navigation links and menu items (he_util, only read). Mandant '*' = every mandator.
CREATE TABLE he_links (
    LinkID int IDENTITY(1,1) NOT NULL,
    Mandant nvarchar(50) NOT NULL DEFAULT '*',
    Sprache nvarchar(50) NOT NULL,
    Pfad nvarchar(255) NOT NULL,
    Pos int NOT NULL DEFAULT 0,
    Text nvarchar(255) NULL,
    Link nvarchar(1024) NULL,
    ImageUrl nvarchar(1024) NULL,
    Inhalt nvarchar(1024) NULL,
    IsMenuItem bit NOT NULL DEFAULT 0,
    PRIMARY KEY (LinkID)
);

-- hsp_bestellung: hosted-SharePoint orders (SharepointBestellung). ID comes from the client
-- (VarChar 50 parameter), Status is an int (0 new, 1 confirmed).
CREATE TABLE hsp_bestellung (
    ID nvarchar(50) NOT NULL,
    Status int NOT NULL DEFAULT 0,
    Creation_Date datetime NULL,
    Update_Date datetime NULL,
    SLA nvarchar(255) NULL,
    Anrede nvarchar(50) NULL,
    Vorname nvarchar(100) NULL,
    Nachname nvarchar(100) NULL,
    Firma nvarchar(255) NULL,
    Position nvarchar(100) NULL,
    EMail nvarchar(255) NULL,
    Telefonnummer nvarchar(50) NULL,
    Fax nvarchar(50) NULL,
    Strasse nvarchar(255) NULL,
    PLZ nvarchar(20) NULL,
    Ort nvarchar(100) NULL,
    Bundesland nvarchar(100) NULL,
    Staat nvarchar(100) NULL,
    TR_Name nvarchar(255) NULL,
    TR_InhaberName nvarchar(255) NULL,
    TR_InhaberEMail nvarchar(255) NULL,
    Kommentar nvarchar(max) NULL,
    PRIMARY KEY (ID)
);

-- V_CONTRACTS: one row per customer and admin user, with the customer's address
-- (ClientManagerWebService find and findDeleted filter on Mandant, ContractOwner, IsDeleted,
-- Kunde, Beschreibung, Name, Nachname, Vorname, MobilePhone, Email, Strasse, PLZ, Ort, Telefon, Fax, Company).
CREATE VIEW V_CONTRACTS AS
SELECT
    c.Mandant AS Mandant,
    c.Kunde AS Kunde,
    c.Beschreibung AS Beschreibung,
    c.Fremdkundennummer AS Fremdkundennummer,
    c.ContractOwner AS ContractOwner,
    c.IsDeleted AS IsDeleted,
    c.DeletedAt AS DeletedAt,
    c.LockState AS LockState,
    c.MAX_USER_MAILBOXES AS MAX_USER_MAILBOXES,
    c.MAX_RESOURCE_MAILBOXES AS MAX_RESOURCE_MAILBOXES,
    c.MAX_DISTRIBUTION_LISTS AS MAX_DISTRIBUTION_LISTS,
    c.MAX_CONTACTS AS MAX_CONTACTS,
    c.MAX_SHAREPOINT AS MAX_SHAREPOINT,
    c.MAX_SHAREPOINT_USER AS MAX_SHAREPOINT_USER,
    c.MAX_DOMAINS_NEW AS MAX_DOMAINS_NEW,
    c.MAX_DOMAINS_ADOPT AS MAX_DOMAINS_ADOPT,
    u.Name AS Name,
    u.Nachname AS Nachname,
    u.Vorname AS Vorname,
    u.MobilePhone AS MobilePhone,
    u.EMail AS Email,
    a.Strasse AS Strasse,
    a.PLZ AS PLZ,
    a.Ort AS Ort,
    a.Telefon AS Telefon,
    a.Fax AS Fax,
    a.Title AS Title,
    a.Company AS Company
FROM he_customer c
LEFT OUTER JOIN he_user u ON u.Mandant = c.Mandant AND u.Kunde = c.Kunde
LEFT OUTER JOIN he_customeraddress a ON a.Mandant = c.Mandant AND a.Kunde = c.Kunde;

-- he_um: the pool of Unified Messaging numbers (WebServices.UnifiedMessaging, ClientManager). Company is the
-- customer (Kunde) that the number is reserved for, NULL while it is in the pool (ClientManager deleteContractDB
-- sets it back to NULL). Mailbox is the mailbox that the provisioning back end gave the number to, NULL while
-- the reserved number is still free.
CREATE TABLE he_um (
    Number nvarchar(50) NOT NULL,
    Company nvarchar(50) NULL,
    Mailbox nvarchar(255) NULL,
    PRIMARY KEY (Number)
);

-- he_task: the task queue. Common.Task.insert() writes one row per job, Data holds the XML of the
-- command (convertToXML). The provisioning back end (not part of this project) works off the rows
-- whose TerminationDate has come and sets Status; a caller may queue a task with a Status of its own
-- (e.g. Prepared). ParentTaskID is the task that a depending
-- task waits for (NULL for a task of its own). AdminUserId is a string ("-1" or "0"), CompanyId an int (-1).
CREATE TABLE he_task (
    TaskID int IDENTITY(1,1) NOT NULL,
    ParentTaskID int NULL,
    Action nvarchar(50) NOT NULL,
    ObjectTyp nvarchar(100) NOT NULL,
    racf nvarchar(255) NULL,
    AdminUserId nvarchar(50) NULL,
    CompanyId int NOT NULL DEFAULT -1,
    Data nvarchar(max) NULL,
    Message nvarchar(1024) NULL,
    Status nvarchar(50) NULL,
    CreationDate datetime NOT NULL,
    TerminationDate datetime NULL,
    PRIMARY KEY (TaskID)
);

-- he_log: the log (Common.Logging). RefID is the id the caller passes (0 so far), UserId the caller's
-- user text. Mandant, Kunde, ObjectTyp and ObjectId are given empty by every caller so far.
-- StateBefore and StateAfter hold the object states that MailBoxWebService passes.
CREATE TABLE he_log (
    LogID int IDENTITY(1,1) NOT NULL,
    LogDate datetime NOT NULL,
    RefID bigint NOT NULL DEFAULT 0,
    Action nvarchar(255) NULL,
    AttributesStart nvarchar(max) NULL,
    AttributesEnd nvarchar(max) NULL,
    Status nvarchar(50) NULL,
    Message nvarchar(max) NULL,
    Mandant nvarchar(255) NULL,
    Kunde nvarchar(255) NULL,
    ObjectTyp nvarchar(255) NULL,
    ObjectId nvarchar(255) NULL,
    UserId nvarchar(255) NULL,
    StateBefore nvarchar(max) NULL,
    StateAfter nvarchar(max) NULL,
    PRIMARY KEY (LogID)
);

-- he_parameter: parameters per mandator and language (ParameterWebService.getParameter, only read).
-- Mandant '*' and Sprache '*' are the fallback: the own mandator wins over '*', then the language
-- ('de-DE'), its neutral form ('de'), then '*'.
CREATE TABLE he_parameter (
    Mandant nvarchar(50) NOT NULL DEFAULT '*',
    Sprache nvarchar(50) NOT NULL DEFAULT '*',
    Name nvarchar(100) NOT NULL,
    Wert nvarchar(1024) NULL,
    PRIMARY KEY (Mandant, Sprache, Name)
);

-- he_message: message texts (mail subjects and bodies, SMS) per mandator and language
-- (ParameterWebService.getMessageString / GetMessageString, only read), with the same '*' fallback.
-- Texts are String.Format templates ({0}, {1} as the caller fills them).
CREATE TABLE he_message (
    Mandant nvarchar(50) NOT NULL DEFAULT '*',
    Sprache nvarchar(50) NOT NULL DEFAULT '*',
    MessageID nvarchar(100) NOT NULL,
    Text nvarchar(max) NULL,
    PRIMARY KEY (Mandant, Sprache, MessageID)
);

-- he_country: countries for the directory attributes c, countryCode and co of a mailbox
-- (Common.BusinessObjects.Country.findCountryById, only read). CountryCode is ISO 3166 numeric, read with GetInt32.
CREATE TABLE he_country (
    CountryID int NOT NULL,
    IsoCode nvarchar(2) NOT NULL,
    CountryCode int NOT NULL,
    Description nvarchar(100) NOT NULL,
    PRIMARY KEY (CountryID)
);
