-- Stand-in for SAP Business One's own tables that the add-on reads (MariaDB).
CREATE TABLE IF NOT EXISTS OADM (CompnyName VARCHAR(100), CompnyAddr VARCHAR(254), SgmntSep VARCHAR(1), CurOnRight CHAR(1), TaxIdNum VARCHAR(32));
INSERT INTO OADM SELECT 'Demo Company', 'Main Street 1, Bratislava', '-', 'N', '12345678' FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM OADM);
CREATE TABLE IF NOT EXISTS OEFF (FormatID INT AUTO_INCREMENT PRIMARY KEY, Name VARCHAR(100), Content LONGTEXT);
