-- Stand-in for the Pragma database's GPAIS part, for MariaDB: the tables behind the file headers
-- and the IEGPAIS_* stored procedures that the table adapters in src/DataAccess call, each returning
-- the columns that Sync reads. It holds no rows. stubs/start.sh loads it; loading it again keeps
-- the rows.

CREATE TABLE IF NOT EXISTS IEGPAIS_Failas (
    IEGPAIS_FailasID INT PRIMARY KEY,
    SubjektoKodas VARCHAR(50),
    ImportoRezultatas INT,
    ImportoPranesimas VARCHAR(500)
);

-- poslinkis, pridedamas prie žurnalo įrašų ID (nėra eilutės - nėra poslinkio)
CREATE TABLE IF NOT EXISTS IEGPAIS_IrasasAddToID (
    AddToID BIGINT NOT NULL
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasApmokestinamasGaminys (
    IEGPAIS_FailasApmokestinamasGaminysID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    RegistracijosID BIGINT,
    Kodas VARCHAR(50),
    Pavadinimas VARCHAR(255),
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE,
    KlasifikacijaCL110Kodas VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasAlyvosGaminys (
    IEGPAIS_FailasAlyvosGaminysID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    RegistracijosID BIGINT,
    Kodas VARCHAR(50),
    Pavadinimas VARCHAR(255),
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE,
    KlasifikacijaCL113Kodas VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasBaterija (
    IEGPAIS_FailasBaterijaID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    RegistracijosID BIGINT,
    Kodas VARCHAR(50),
    Pavadinimas VARCHAR(255),
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE,
    BaterijosRusisKodas VARCHAR(20),
    Imontuota BOOLEAN,
    ChemineSudetisCL127Kodas VARCHAR(50),
    KlasifikacijaCL126Kodas VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasElektronineIranga (
    IEGPAIS_FailasElektronineIrangaID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    RegistracijosID BIGINT,
    Kodas VARCHAR(50),
    Pavadinimas VARCHAR(255),
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE,
    BuitineIranga BOOLEAN,
    KlasifikacijaCL109Kodas VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasTransportoPriemone (
    IEGPAIS_FailasTransportoPriemoneID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    RegistracijosID BIGINT,
    Kodas VARCHAR(50),
    Pavadinimas VARCHAR(255),
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE,
    KlasifikacijaCL114Kodas VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasPrekinisVienetas (
    IEGPAIS_FailasPrekinisVienetasID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    RegistracijosID BIGINT,
    Kodas VARCHAR(50),
    Pavadinimas VARCHAR(255),
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasApmokestinamasGaminysPakuote (
    IEGPAIS_FailasApmokestinamasGaminysPakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasApmokestinamasGaminysID INT NOT NULL,
    Pavadinimas VARCHAR(255),
    KategorijaCL138Kodas VARCHAR(50),
    RusisCL130Kodas VARCHAR(50),
    RegistracijosID BIGINT,
    KiekisPakuoteje INT,
    Perdirbama BOOLEAN,
    Vienkartine BOOLEAN,
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasAlyvosGaminysPakuote (
    IEGPAIS_FailasAlyvosGaminysPakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasAlyvosGaminysID INT NOT NULL,
    Pavadinimas VARCHAR(255),
    KategorijaCL138Kodas VARCHAR(50),
    RusisCL130Kodas VARCHAR(50),
    RegistracijosID BIGINT,
    KiekisPakuoteje INT,
    Perdirbama BOOLEAN,
    Vienkartine BOOLEAN,
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasBaterijaPakuote (
    IEGPAIS_FailasBaterijaPakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasBaterijaID INT NOT NULL,
    Pavadinimas VARCHAR(255),
    KategorijaCL138Kodas VARCHAR(50),
    RusisCL130Kodas VARCHAR(50),
    RegistracijosID BIGINT,
    KiekisPakuoteje INT,
    Perdirbama BOOLEAN,
    Vienkartine BOOLEAN,
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasElektronineIrangaPakuote (
    IEGPAIS_FailasElektronineIrangaPakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasElektronineIrangaID INT NOT NULL,
    Pavadinimas VARCHAR(255),
    KategorijaCL138Kodas VARCHAR(50),
    RusisCL130Kodas VARCHAR(50),
    RegistracijosID BIGINT,
    KiekisPakuoteje INT,
    Perdirbama BOOLEAN,
    Vienkartine BOOLEAN,
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasTransportoPriemonePakuote (
    IEGPAIS_FailasTransportoPriemonePakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasTransportoPriemoneID INT NOT NULL,
    Pavadinimas VARCHAR(255),
    KategorijaCL138Kodas VARCHAR(50),
    RusisCL130Kodas VARCHAR(50),
    RegistracijosID BIGINT,
    KiekisPakuoteje INT,
    Perdirbama BOOLEAN,
    Vienkartine BOOLEAN,
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasPrekinisVienetasPVPakuote (
    IEGPAIS_FailasPrekinisVienetasPVPakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasPrekinisVienetasID INT NOT NULL,
    Pavadinimas VARCHAR(255),
    KategorijaCL138Kodas VARCHAR(50),
    RusisCL130Kodas VARCHAR(50),
    KiekisPakuoteje INT,
    Perdirbama BOOLEAN,
    Vienkartine BOOLEAN,
    SvorisTonomis DOUBLE,
    PradetaTiektiNuo DATE,
    TiektaIki DATE
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasPrekinisVienetasDaugUzsPakuote (
    IEGPAIS_FailasPrekinisVienetasDaugUzsPakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasPrekinisVienetasID INT NOT NULL,
    PakuotesKodas VARCHAR(50),
    PradetaTiektiNuo DATE,
    TiektaIki DATE,
    PakuociuSkaicius INT
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasPrekinisVienetasVienUzsPakuote (
    IEGPAIS_FailasPrekinisVienetasVienUzsPakuoteID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasPrekinisVienetasID INT NOT NULL,
    PakuotesKodas VARCHAR(50),
    PradetaTiektiNuo DATE,
    TiektaIki DATE,
    OrganizacijosKodas VARCHAR(50),
    PakuociuSkaicius INT
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasSalinamasIrasas (
    IEGPAIS_FailasSalinamasIrasasID INT AUTO_INCREMENT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    ID BIGINT
);

CREATE TABLE IF NOT EXISTS IEGPAIS_FailasIrasas (
    ID BIGINT PRIMARY KEY,
    IEGPAIS_FailasID INT NOT NULL,
    ProduktoKodas VARCHAR(50),
    Kiekis DOUBLE,
    RegistracijosID BIGINT,
    TiekimoRinkaiData DATE,
    VeiklosBudasCL118Kodas VARCHAR(50),
    GavimoBudasCL140Kodas VARCHAR(50),
    DokumentoData DATE,
    DokumentoNr VARCHAR(50),
    Pastaba VARCHAR(500),
    DaugkartinesNeuzstatines BOOLEAN
);

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasSel(IN p_FailasID INT)
    SELECT IEGPAIS_FailasID, SubjektoKodas
    FROM IEGPAIS_Failas WHERE IEGPAIS_FailasID = p_FailasID;

-- eksporto rezultatas ir pranešimas įrašomi failo antraštėje
CREATE OR REPLACE PROCEDURE IEGPAIS_FailasImportResultsApp(IN p_Rezultatas INT, IN p_Pranesimas VARCHAR(500), IN p_FailasID INT)
    UPDATE IEGPAIS_Failas
    SET ImportoRezultatas = p_Rezultatas, ImportoPranesimas = p_Pranesimas
    WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasApmokestinamasGaminysSel(IN p_FailasID INT)
    SELECT IEGPAIS_FailasApmokestinamasGaminysID,
        RegistracijosID,
        Kodas,
        Pavadinimas,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki,
        KlasifikacijaCL110Kodas
    FROM IEGPAIS_FailasApmokestinamasGaminys WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasAlyvosGaminysSel(IN p_FailasID INT)
    SELECT IEGPAIS_FailasAlyvosGaminysID,
        RegistracijosID,
        Kodas,
        Pavadinimas,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki,
        KlasifikacijaCL113Kodas
    FROM IEGPAIS_FailasAlyvosGaminys WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasBaterijaSel(IN p_FailasID INT)
    SELECT IEGPAIS_FailasBaterijaID,
        RegistracijosID,
        Kodas,
        Pavadinimas,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki,
        BaterijosRusisKodas,
        Imontuota,
        ChemineSudetisCL127Kodas,
        KlasifikacijaCL126Kodas
    FROM IEGPAIS_FailasBaterija WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasElektronineIrangaSel(IN p_FailasID INT)
    SELECT IEGPAIS_FailasElektronineIrangaID,
        RegistracijosID,
        Kodas,
        Pavadinimas,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki,
        BuitineIranga,
        KlasifikacijaCL109Kodas
    FROM IEGPAIS_FailasElektronineIranga WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasTransportoPriemoneSel(IN p_FailasID INT)
    SELECT IEGPAIS_FailasTransportoPriemoneID,
        RegistracijosID,
        Kodas,
        Pavadinimas,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki,
        KlasifikacijaCL114Kodas
    FROM IEGPAIS_FailasTransportoPriemone WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasPrekinisVienetasSel(IN p_FailasID INT)
    SELECT IEGPAIS_FailasPrekinisVienetasID,
        RegistracijosID,
        Kodas,
        Pavadinimas,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki
    FROM IEGPAIS_FailasPrekinisVienetas WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasApmokestinamasGaminysPakuoteSel(IN p_ID INT)
    SELECT Pavadinimas,
        KategorijaCL138Kodas,
        RusisCL130Kodas,
        RegistracijosID,
        KiekisPakuoteje,
        Perdirbama,
        Vienkartine,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki
    FROM IEGPAIS_FailasApmokestinamasGaminysPakuote WHERE IEGPAIS_FailasApmokestinamasGaminysID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasAlyvosGaminysPakuoteSel(IN p_ID INT)
    SELECT Pavadinimas,
        KategorijaCL138Kodas,
        RusisCL130Kodas,
        RegistracijosID,
        KiekisPakuoteje,
        Perdirbama,
        Vienkartine,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki
    FROM IEGPAIS_FailasAlyvosGaminysPakuote WHERE IEGPAIS_FailasAlyvosGaminysID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasBaterijaPakuoteSel(IN p_ID INT)
    SELECT Pavadinimas,
        KategorijaCL138Kodas,
        RusisCL130Kodas,
        RegistracijosID,
        KiekisPakuoteje,
        Perdirbama,
        Vienkartine,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki
    FROM IEGPAIS_FailasBaterijaPakuote WHERE IEGPAIS_FailasBaterijaID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasElektronineIrangaPakuoteSel(IN p_ID INT)
    SELECT Pavadinimas,
        KategorijaCL138Kodas,
        RusisCL130Kodas,
        RegistracijosID,
        KiekisPakuoteje,
        Perdirbama,
        Vienkartine,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki
    FROM IEGPAIS_FailasElektronineIrangaPakuote WHERE IEGPAIS_FailasElektronineIrangaID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasTransportoPriemonePakuoteSel(IN p_ID INT)
    SELECT Pavadinimas,
        KategorijaCL138Kodas,
        RusisCL130Kodas,
        RegistracijosID,
        KiekisPakuoteje,
        Perdirbama,
        Vienkartine,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki
    FROM IEGPAIS_FailasTransportoPriemonePakuote WHERE IEGPAIS_FailasTransportoPriemoneID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasPrekinisVienetasPVPakuoteSel(IN p_ID INT)
    SELECT Pavadinimas,
        KategorijaCL138Kodas,
        RusisCL130Kodas,
        KiekisPakuoteje,
        Perdirbama,
        Vienkartine,
        SvorisTonomis,
        PradetaTiektiNuo,
        TiektaIki
    FROM IEGPAIS_FailasPrekinisVienetasPVPakuote WHERE IEGPAIS_FailasPrekinisVienetasID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasPrekinisVienetasDaugUzsPakuoteSel(IN p_ID INT)
    SELECT PakuotesKodas,
        PradetaTiektiNuo,
        TiektaIki,
        PakuociuSkaicius
    FROM IEGPAIS_FailasPrekinisVienetasDaugUzsPakuote WHERE IEGPAIS_FailasPrekinisVienetasID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasPrekinisVienetasVienUzsPakuoteSel(IN p_ID INT)
    SELECT PakuotesKodas,
        PradetaTiektiNuo,
        TiektaIki,
        OrganizacijosKodas,
        PakuociuSkaicius
    FROM IEGPAIS_FailasPrekinisVienetasVienUzsPakuote WHERE IEGPAIS_FailasPrekinisVienetasID = p_ID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasIrasasAddToID()
    SELECT AddToID FROM IEGPAIS_IrasasAddToID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasSalinamasIrasasSel(IN p_FailasID INT)
    SELECT ID
    FROM IEGPAIS_FailasSalinamasIrasas WHERE IEGPAIS_FailasID = p_FailasID;

CREATE OR REPLACE PROCEDURE IEGPAIS_FailasIrasasSel(IN p_FailasID INT)
    SELECT ID,
        ProduktoKodas,
        Kiekis,
        RegistracijosID,
        TiekimoRinkaiData,
        VeiklosBudasCL118Kodas,
        GavimoBudasCL140Kodas,
        DokumentoData,
        DokumentoNr,
        Pastaba,
        DaugkartinesNeuzstatines
    FROM IEGPAIS_FailasIrasas WHERE IEGPAIS_FailasID = p_FailasID;
