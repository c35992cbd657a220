-- Rows the program reads but never writes: one mandator, its operator customer,
-- one operator login and the company row. Parameters and message texts come with ParameterWebService.
-- Comments never hold a semicolon.
--
-- Mandator belvovex: customer OUs live under OU=Kunden,DC=hosting,DC=example (OU=<Kunde>,<LDAP_PFAD>),
-- new customer numbers are BEL<n>, mail addresses default to hosting.example.
INSERT INTO he_mandant (Mandant, LDAP_PFAD, LDAP_PREFIX, DefaultDomain, Store, ResourceStore)
VALUES ('belvovex', 'OU=Kunden,DC=hosting,DC=example', 'BEL', 'hosting.example',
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

-- company_id for tasks queued by he_contact and he_DistributionList (companyname = Mandant).
INSERT INTO company (company_id, companyname) VALUES (1, 'belvovex');
