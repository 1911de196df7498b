-- The tables and columns that the sales report exports read.

-- Stores: EDI identification, and the codes written for a store when they are not ''.
CREATE TABLE magasin (
    no_magasin bigint PRIMARY KEY,
    identification_magasin text NOT NULL,
    codevte_fg text NOT NULL DEFAULT '',
    code_x47 text NOT NULL DEFAULT ''
);

-- The brands of each supplier, with the supplier's EDI identification for the brand.
CREATE TABLE lienfourmarque (
    no_fournisseur bigint NOT NULL,
    no_marque bigint NOT NULL,
    identification_fournisseur text NOT NULL,
    PRIMARY KEY (no_fournisseur, no_marque)
);

CREATE TABLE modele (
    no_modele bigint PRIMARY KEY,
    no_marque bigint NOT NULL,
    quarantaine integer NOT NULL DEFAULT 0
);

CREATE TABLE critmod (
    no_critmod bigint PRIMARY KEY,
    no_modele bigint NOT NULL,
    quarantaine integer NOT NULL DEFAULT 0
);

CREATE TABLE article (
    no_article bigint PRIMARY KEY,
    no_critmod bigint NOT NULL,
    no_libtaille bigint NOT NULL,
    no_magasin bigint NOT NULL
);

-- type: the kind of code (GestionBase.CodeType; 1 is an EAN barcode).
CREATE TABLE code (
    no_code bigint PRIMARY KEY,
    code text NOT NULL,
    type integer NOT NULL
);

CREATE TABLE critcode (
    no_critmod bigint NOT NULL,
    no_libtaille bigint NOT NULL,
    no_code bigint NOT NULL
);

-- Sales: header (till), line (time of insertion) and detail.
CREATE TABLE entvte (
    no_entvte bigint PRIMARY KEY,
    caisse integer NOT NULL
);

CREATE TABLE ligvte (
    no_ligvte bigint PRIMARY KEY,
    no_entvte bigint NOT NULL,
    t_dateinsert timestamp NOT NULL
);

-- taxe1 is the tax coefficient, such as 1.2.
CREATE TABLE detvte (
    no_detvte bigint PRIMARY KEY,
    no_ligvte bigint NOT NULL,
    no_article bigint NOT NULL,
    no_critmod bigint,
    date_vte date,
    pvt numeric NOT NULL,
    taxe1 numeric NOT NULL,
    remise numeric NOT NULL,
    pv numeric NOT NULL,
    qt_vte integer NOT NULL
);

-- EDI reference numbers.
CREATE SEQUENCE no_edi;
