-- Rows the program reads but never writes: one mandator, its operator customer,
-- one operator login, one contract manager login, the pool of UM numbers, the company row, and the
-- parameters and message texts (he_parameter, he_message) that ParameterWebService reads for he_login,
-- MasterAdminToolWebService and MailWebService.
-- Comments never hold a semicolon.
--
-- Mandator belvovex: customer OUs live under OU=belvovex,DC=hosting,DC=example (OU=<Kunde>,<LDAP_PFAD>),
-- new customer numbers are BEL<n>, mail addresses default to hosting.example.
INSERT INTO he_mandant (Mandant, LDAP_PFAD, LDAP_PREFIX, DefaultDomain, Store, ResourceStore)
VALUES ('belvovex', 'OU=belvovex,DC=hosting,DC=example', 'BEL', 'hosting.example',
    'CN=Mailbox Store (EXCH01),CN=First Storage Group,CN=InformationStore,CN=EXCH01,CN=Servers,CN=Configuration,DC=hosting,DC=example',
    'CN=Resource Store (EXCH01),CN=First Storage Group,CN=InformationStore,CN=EXCH01,CN=Servers,CN=Configuration,DC=hosting,DC=example');

-- The operator's own customer BEL1000 (createCustomer then numbers the next one BEL1001).
INSERT INTO he_customer (Mandant, Kunde, Beschreibung, Fremdkundennummer, LockState, AllowBatch, LockDate,
    MAX_SHAREPOINT, MAX_USER_MAILBOXES, MAX_RESOURCE_MAILBOXES, MAX_DISTRIBUTION_LISTS, MAX_CONTACTS,
    MAX_DOMAINS_NEW, MAX_DOMAINS_ADOPT, MAX_SHAREPOINT_USER, ContractOwner, IsDeleted, DeletedAt)
VALUES ('belvovex', 'BEL1000', 'Belvovex Betrieb', '1000', 0, 1, NULL,
    100, 1000, 100, 1000, 1000,
    100, 100, 1000, 'self', 0, NULL);

-- Operator login admin / admin. Role 3 = (int)Common.UserRoles.superUser, with the enum
-- init = 0, readAndChangePassword = 1, fullAccess = 2, superUser = 3, Manager = 4.
-- MAT needs Role > init and equal to superUser for every right, he_logon needs the customer row.
INSERT INTO he_user (Mandant, Kunde, Name, Password, Nachname, Vorname, MobilePhone, EMail, Role, HasLoggedIn, FailedLogins)
VALUES ('belvovex', 'BEL1000', 'admin', 'admin', 'Administrator', 'Belvovex', '', 'admin@hosting.example', 3, 0, 0);

-- Contract manager login manager / manager (ClientManagerWebService.Authenticate): Role 4 = (int)Common.UserRoles.Manager,
-- which ClientManager checks as Role >= Manager and as a bit mask. The contracts it makes get ContractOwner = its name
-- from the front end, and find lists only those.
INSERT INTO he_user (Mandant, Kunde, Name, Password, Nachname, Vorname, MobilePhone, EMail, Role, HasLoggedIn, FailedLogins)
VALUES ('belvovex', 'BEL1000', 'manager', 'manager', 'Vertrieb', 'Belvovex', '', 'vertrieb@hosting.example', 4, 0, 0);

-- The pool of Unified Messaging numbers that contracts reserve from (he_um, Company NULL = free).
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555010', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555011', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555012', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555013', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555014', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555015', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555016', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555017', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555018', NULL, NULL);
INSERT INTO he_um (Number, Company, Mailbox) VALUES ('4930555019', NULL, NULL);

-- company_id for tasks queued by he_contact and he_DistributionList (companyname = Mandant).
INSERT INTO company (company_id, companyname) VALUES (1, 'belvovex');

-- Parameters. CustomerServiceMailbox: MailWebService.sendPWD sends the LETTER channel there
-- (the customer service posts the access data as a letter).
INSERT INTO he_parameter (Mandant, Sprache, Name, Wert) VALUES ('*', '*', 'CustomerServiceMailbox', 'kundenservice@hosting.example');

-- MAT lock mails (MasterAdminToolWebService.SendLockMail/SendLockMails): MAT_MAIL_SUBJECT_<level> and
-- MAT_MAIL_BODY_<level> for the levels that ChangeLockState sets: 0 unlocked, 10000 locked,
-- 2147483647 (Int32.MaxValue) locked for good. German for every language, English for 'en'.
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MAT_MAIL_SUBJECT_0', 'Ihr Hosted-Exchange-Zugang ist wieder freigeschaltet');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MAT_MAIL_BODY_0', 'Sehr geehrte Kundin, sehr geehrter Kunde,

Ihr Hosted-Exchange-Zugang ist wieder freigeschaltet. Sie können Ihre Postfächer ab sofort wieder uneingeschränkt nutzen.

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MAT_MAIL_SUBJECT_10000', 'Ihr Hosted-Exchange-Zugang wurde gesperrt');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MAT_MAIL_BODY_10000', 'Sehr geehrte Kundin, sehr geehrter Kunde,

Ihr Hosted-Exchange-Zugang wurde gesperrt. Ihre Postfächer können keine E-Mails mehr senden oder empfangen. Bitte wenden Sie sich an unseren Kundenservice, damit wir den Zugang wieder freischalten können.

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MAT_MAIL_SUBJECT_2147483647', 'Ihr Hosted-Exchange-Zugang wurde dauerhaft gesperrt');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MAT_MAIL_BODY_2147483647', 'Sehr geehrte Kundin, sehr geehrter Kunde,

Ihr Hosted-Exchange-Zugang wurde dauerhaft gesperrt. Bei Fragen wenden Sie sich bitte an unseren Kundenservice.

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', 'en', 'MAT_MAIL_SUBJECT_0', 'Your hosted Exchange account has been unlocked');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', 'en', 'MAT_MAIL_BODY_0', 'Dear customer,

your hosted Exchange account has been unlocked. You can use your mailboxes again without restriction.

Kind regards
Your customer service');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', 'en', 'MAT_MAIL_SUBJECT_10000', 'Your hosted Exchange account has been locked');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', 'en', 'MAT_MAIL_BODY_10000', 'Dear customer,

your hosted Exchange account has been locked. Your mailboxes can no longer send or receive mail. Please contact our customer service to have the account unlocked.

Kind regards
Your customer service');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', 'en', 'MAT_MAIL_SUBJECT_2147483647', 'Your hosted Exchange account has been locked permanently');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', 'en', 'MAT_MAIL_BODY_2147483647', 'Dear customer,

your hosted Exchange account has been locked permanently. If you have any questions, please contact our customer service.

Kind regards
Your customer service');

-- Access data by SMS or mail (MailWebService.sendPWD), MES_PWD_*<n> with n = the reason:
-- 1 forgotten password, 2 access data of a new contract (ClientManager), 3 password changed by the
-- operator (Master Admin Tool), 4 test mail (ClientManager). The SMS body gets {0} password, {1} user id.
-- The mail body gets only {0} from the four-argument sendPWD (MAT and SOAP), but {0} and {1} from the
-- ClientManager overload (LETTER passes two arguments, EMAIL three), which reads the mandator's own row first:
-- so the '*' mail bodies use {0} only, and the mandator belvovex has bodies 2 and 4 with {0} and {1}.
-- No MES_PWD_MAIL_ATT<n> rows: without one the mail goes out without attachment.
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_SUBJECT1', 'Ihr Passwort');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_BODY1', 'Ihr Passwort für Hosted Exchange (Benutzer {1}) lautet: {0}');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_SUBJECT2', 'Ihre Zugangsdaten');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_BODY2', 'Willkommen bei Hosted Exchange. Benutzer: {1} Passwort: {0}');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_SUBJECT3', 'Neues Passwort');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_BODY3', 'Ihr Passwort für Hosted Exchange (Benutzer {1}) wurde geändert. Neues Passwort: {0}');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_SUBJECT4', 'Test');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_SMS_BODY4', 'Test: Benutzer {1} Passwort {0}');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_SUBJECT1', 'Ihr Passwort für Hosted Exchange');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_BODY1', 'Guten Tag,

Sie haben Ihr Passwort für die Verwaltung von Hosted Exchange angefordert. Es lautet: {0}

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_SUBJECT2', 'Ihre Zugangsdaten für Hosted Exchange');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_BODY2', 'Guten Tag,

herzlich willkommen bei Hosted Exchange. Ihr Passwort für die Verwaltung lautet: {0}

Bitte ändern Sie das Passwort nach der ersten Anmeldung.

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_SUBJECT3', 'Ihr neues Passwort für Hosted Exchange');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_BODY3', 'Guten Tag,

Ihr Passwort für die Verwaltung von Hosted Exchange wurde geändert. Das neue Passwort lautet: {0}

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_SUBJECT4', 'Test: Zugangsdaten für Hosted Exchange');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'MES_PWD_MAIL_BODY4', 'Dies ist eine Testnachricht.

Passwort: {0}');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('belvovex', '*', 'MES_PWD_MAIL_BODY2', 'Guten Tag,

herzlich willkommen bei Hosted Exchange. Mit diesen Daten melden Sie sich an der Verwaltung an:

Benutzer: {1}
Passwort: {0}

Bitte ändern Sie das Passwort nach der ersten Anmeldung.

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('belvovex', '*', 'MES_PWD_MAIL_BODY4', 'Dies ist eine Testnachricht.

Benutzer: {1}
Passwort: {0}');

-- DV_WebServices.ValidateIPV4 and ValidateMX: the patterns for an A record (dotted IPv4 address) and an MX host name.
INSERT INTO he_parameter (Mandant, Sprache, Name, Wert) VALUES ('*', '*', 'IPV4_REGEX', '^((25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])\.){3}(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])$');
INSERT INTO he_parameter (Mandant, Sprache, Name, Wert) VALUES ('*', '*', 'MX_REGEX', '^([A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?\.)+[A-Za-z]{2,63}$');

-- createPDF.kk_StreamFormular: the three texts of each form, PDF_<type>_<n> for the types MX, MoveDomain and
-- DeleteDomain: 1 the heading of the client box, 2 the title, 3 the order ({0} the domain). A literal \n is a line break.
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_MX_1', 'Auftraggeber (Domaininhaber)');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_MX_2', 'Auftrag zur Änderung der MX-Einträge');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_MX_3', 'Hiermit beauftrage ich, die MX-Einträge der Domain {0} auf die Mailserver von Hosted Exchange zu ändern.\n\n\n\n______________________________\nOrt, Datum, Unterschrift des Domaininhabers');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_MOVEDOMAIN_1', 'Auftraggeber (Domaininhaber)');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_MOVEDOMAIN_2', 'Auftrag zum Providerwechsel der Domain');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_MOVEDOMAIN_3', 'Hiermit beauftrage ich, die Domain {0} zu Hosted Exchange umzuziehen, und kündige sie beim bisherigen Provider.\n\n\n\n______________________________\nOrt, Datum, Unterschrift des Domaininhabers');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_DELETEDOMAIN_1', 'Auftraggeber (Domaininhaber)');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_DELETEDOMAIN_2', 'Auftrag zur Löschung der Domain');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'PDF_DELETEDOMAIN_3', 'Hiermit beauftrage ich, die Domain {0} zu löschen.\n\n\n\n______________________________\nOrt, Datum, Unterschrift des Domaininhabers');

-- Access data of a new mobile number (ActivationWebService.RepeatActivationSMS, HostedExchangeWebService
-- Activate and Refresh), sent by SMS: {0} the MSISDN, {1} the password.
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'AF_MSISDN_PWD_SUBJECT', 'Ihr Hosted-Exchange-Zugang');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'AF_MSISDN_PWD_BODY', 'Ihr Hosted-Exchange-Zugang ist bereit. Anmeldung mit Rufnummer {0} und Passwort {1}');

-- Hosted-SharePoint orders (SharepointBestellung). HSP_CONF_MAIL_BODY: {0} Anrede, {1} Nachname, {2} Vorname,
-- {3} Firma, {4} Position, {5} EMail, {6} Telefonnummer, {7} Fax, {8} Strasse, {9} PLZ, {10} Ort, {11} Bundesland,
-- {12} Staat, {13} SLA, {14} TR_Name, {15} TR_InhaberName, {16} TR_InhaberEMail, {17} confirmation link.
-- HSP_INFO_MAIL_BODY: {0} start page, {1} login, {2} password. HSP_ADMIN_MAIL_BODY: {0} to {16} as above,
-- {17} start page, {18} login, {19} password.
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'HSP_CONF_MAIL_SUBJECT', 'Ihre Bestellung Hosted SharePoint');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'HSP_CONF_MAIL_BODY', 'Guten Tag {0} {2} {1},

vielen Dank für Ihre Bestellung von Hosted SharePoint für {3}.
Service Level: {13}
Adresse: {8}, {9} {10}, {11}, {12}
Telefon: {6} Fax: {7} E-Mail: {5}
Domain: {14} (Inhaber {15}, {16})

Bitte bestätigen Sie Ihre Bestellung: {17}

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'HSP_INFO_MAIL_SUBJECT', 'Ihr Zugang zu Hosted SharePoint');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'HSP_INFO_MAIL_BODY', 'Guten Tag,

Ihre Bestellung von Hosted SharePoint ist bestätigt. Sie melden sich unter {0} an.
Benutzer: {1}
Passwort: {2}

Mit freundlichen Grüßen
Ihr Kundenservice');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'HSP_ADMIN_MAIL_SUBJECT', 'Bestätigte Bestellung Hosted SharePoint');
INSERT INTO he_message (Mandant, Sprache, MessageID, Text) VALUES ('*', '*', 'HSP_ADMIN_MAIL_BODY', 'Bestätigte Bestellung Hosted SharePoint
Kunde: {0} {2} {1}, {4}, {3}
E-Mail: {5} Telefon: {6} Fax: {7}
Adresse: {8}, {9} {10}, {11}, {12}
Service Level: {13}
Domain: {14} (Inhaber {15}, {16})
Zugang: {17} Benutzer {18} Passwort {19}');

-- he_util: the admin pages' URLs start with INTERN_LINK (cut off to get he_links.Pfad),
-- EXTERN_LINK is put before he_links.Link.
INSERT INTO he_parameter (Mandant, Sprache, Name, Wert) VALUES ('*', '*', 'INTERN_LINK', 'https://admin.hosting.example/');
INSERT INTO he_parameter (Mandant, Sprache, Name, Wert) VALUES ('*', '*', 'EXTERN_LINK', 'https://www.hosting.example/');

-- Links and menu items of the start page, German and for every other language ('*').
INSERT INTO he_links (Mandant, Sprache, Pfad, Pos, Text, Link, ImageUrl, Inhalt, IsMenuItem) VALUES ('*', 'de', 'Default.aspx', 1, 'Hilfe', 'hilfe.html', NULL, NULL, 0);
INSERT INTO he_links (Mandant, Sprache, Pfad, Pos, Text, Link, ImageUrl, Inhalt, IsMenuItem) VALUES ('*', 'de', 'Default.aspx', 2, 'Postfächer', 'Mailboxes.aspx', 'img/mailbox.gif', 'Postfächer verwalten', 1);
INSERT INTO he_links (Mandant, Sprache, Pfad, Pos, Text, Link, ImageUrl, Inhalt, IsMenuItem) VALUES ('*', '*', 'Default.aspx', 1, 'Help', 'help.html', NULL, NULL, 0);
INSERT INTO he_links (Mandant, Sprache, Pfad, Pos, Text, Link, ImageUrl, Inhalt, IsMenuItem) VALUES ('*', '*', 'Default.aspx', 2, 'Mailboxes', 'Mailboxes.aspx', 'img/mailbox.gif', 'Manage mailboxes', 1);

-- UI texts (he_control): the controls with texts, and the texts of the login page.
INSERT INTO he_control (Control, Property) VALUES ('lblTitle', 'Text');
INSERT INTO he_control (Control, Property) VALUES ('btnLogin', 'Text');
INSERT INTO he_settings_control (Sprache, Page, Control, Property, Inhalt, Mandant) VALUES ('de', 'Login.aspx', 'lblTitle', 'Text', 'Anmeldung', '*');
INSERT INTO he_settings_control (Sprache, Page, Control, Property, Inhalt, Mandant) VALUES ('de', 'Login.aspx', 'btnLogin', 'Text', 'Anmelden', '*');
INSERT INTO he_settings_control (Sprache, Page, Control, Property, Inhalt, Mandant) VALUES ('en', 'Login.aspx', 'lblTitle', 'Text', 'Login', '*');
INSERT INTO he_settings_control (Sprache, Page, Control, Property, Inhalt, Mandant) VALUES ('en', 'Login.aspx', 'btnLogin', 'Text', 'Log in', '*');

-- Countries of mailboxes (he_country). MailBoxWebService gives every mailbox Common.CountryConsts.DEFAULT_COUNTRY_ID = 1.
INSERT INTO he_country (CountryID, IsoCode, CountryCode, Description) VALUES (1, 'DE', 276, 'Deutschland');
INSERT INTO he_country (CountryID, IsoCode, CountryCode, Description) VALUES (2, 'AT', 40, 'Österreich');
INSERT INTO he_country (CountryID, IsoCode, CountryCode, Description) VALUES (3, 'CH', 756, 'Schweiz');
