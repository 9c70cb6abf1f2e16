-- Caldelix data file, schema version 11.
-- Run on an empty SQLite file to make the blank template: every permanent table plus the
-- rows that start-up and the importers need. IDs are INTEGER, dates TEXT 'yyyy-MM-dd',
-- amounts REAL, flags INTEGER (1, or 0/null).

CREATE TABLE version (
  versionNumber INTEGER,
  dbTitle TEXT,
  isPrimary INTEGER
);

CREATE TABLE userSetting (
  benchmarkIDPortfolio INTEGER,
  benchmarkIDAlternative INTEGER,
  benchmarkIDEquity INTEGER,
  benchmarkIDBond INTEGER,
  riskDrawDownPct REAL,
  riskPreferredReturnPct REAL,
  tradePctSignificant REAL,
  usingDemo INTEGER
);

CREATE TABLE benchmark (
  ID INTEGER PRIMARY KEY,
  name TEXT,
  pricingSymbol TEXT,
  information TEXT
);

CREATE TABLE benchmarkPrice (
  benchmarkID INTEGER,
  positionDate TEXT,
  price REAL,
  pricePrior REAL,
  pctReturn REAL
);
CREATE INDEX idxBenchmarkPrice ON benchmarkPrice(benchmarkID, positionDate);

CREATE TABLE assetType (
  code TEXT,
  name TEXT,
  class TEXT,
  ID INTEGER,
  positionCategory TEXT,
  positionSort INTEGER,
  priceMultiplier REAL,
  PRIMARY KEY(ID AUTOINCREMENT)
);

CREATE TABLE sector (
  ID INTEGER PRIMARY KEY,
  name TEXT,
  shortName TEXT,
  sortID INTEGER,
  benchmarkID INTEGER
);

CREATE TABLE country (
  ID INTEGER PRIMARY KEY,
  name TEXT,
  code TEXT,
  sortID INTEGER
);

CREATE TABLE account (
  ID INTEGER PRIMARY KEY,
  accountNumber TEXT,
  accountName TEXT,
  brokerID INTEGER
);

-- imported securities are numbered from 1: the app reads an asset ID of 0 as no security
CREATE TABLE asset (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  symbol TEXT,
  cusip TEXT,
  name TEXT,
  sector TEXT,
  assetTypeID INTEGER,
  countryID INTEGER
);

CREATE TABLE position (
  ID INTEGER PRIMARY KEY,
  positionDate TEXT,
  priorValueDate TEXT,
  assetID INTEGER,
  accountID INTEGER,
  accountNumber TEXT,
  accountName TEXT,
  securityNumber TEXT,
  symbol TEXT,
  cusip TEXT,
  assetName TEXT,
  quantity REAL,
  price REAL,
  pricePrior REAL,
  cost REAL,
  value REAL,
  valueReported REAL,
  valueReportedPrior REAL,
  unrealized REAL,
  accruedInterest REAL,
  cashFlow REAL,
  plRealized REAL,
  plUnrealized REAL,
  plDividend REAL,
  plInterest REAL,
  quantityAdjustment REAL,
  flagCostEmpty INTEGER,
  flagCostChange INTEGER,
  flagExcludePerformance INTEGER,
  isUserAdded INTEGER
);
CREATE INDEX idxPositionDate ON position(positionDate);
CREATE INDEX idxPositionAsset ON position(assetID, accountID);

CREATE TABLE activity (
  ID INTEGER PRIMARY KEY,
  tradeDate TEXT,
  settlementDate TEXT,
  isPending INTEGER,
  accountID INTEGER,
  accountNumber TEXT,
  accountName TEXT,
  transactionType TEXT,
  typeDescription TEXT,
  transactionDescription TEXT,
  symbolCusip TEXT,
  quantity REAL,
  price REAL,
  cash REAL,
  assetID INTEGER,
  anaIsTrade INTEGER,
  anaType TEXT,
  anaEntirePortfolio INTEGER,
  anaPriorQuantity REAL,
  anaPriorQuantityPort REAL,
  externalID TEXT
);
CREATE INDEX idxActivityDate ON activity(tradeDate);

CREATE TABLE activitySummary (
  ID INTEGER PRIMARY KEY,
  tradeDate TEXT,
  category TEXT,
  cash REAL,
  number REAL,
  section TEXT,
  categoryHTML TEXT,
  isMonthlyProcessed INTEGER
);

CREATE TABLE summaryText (
  month TEXT,
  year TEXT,
  textTop TEXT,
  textBottom TEXT,
  textPerformPct TEXT,
  textPerformAmt TEXT,
  amountChange REAL,
  amountValue REAL
);

CREATE TABLE valuationRule (
  ID INTEGER PRIMARY KEY,
  assetTypeID INTEGER,
  accountNumber TEXT,
  isValuedAtCost INTEGER
);

CREATE TABLE costOverride (
  ID INTEGER PRIMARY KEY,
  dateCost TEXT,
  accountID INTEGER,
  assetID INTEGER,
  cost REAL
);

CREATE TABLE priceRule (
  ID INTEGER PRIMARY KEY,
  assetID INTEGER,
  priceSymbol TEXT,
  cost REAL,
  base REAL,
  profitFactor REAL,
  lossLimit REAL
);

CREATE TABLE coachMark (
  screenName TEXT
);

CREATE TABLE errorLog (
  ID INTEGER,
  errorDate TEXT,
  errorDescription TEXT,
  isError INTEGER,
  isInternal INTEGER,
  PRIMARY KEY(ID AUTOINCREMENT)
);

CREATE TABLE importSetting (
  ID INTEGER,
  importType TEXT,
  token TEXT,
  tokenExpirationDateTime TEXT,
  directory TEXT,
  PRIMARY KEY(ID AUTOINCREMENT)
);

-- ---------------------------------------------------------------- seed rows
-- not primary: only the environment picked from the list is, so a copy of the template is not
INSERT INTO version(versionNumber, dbTitle, isPrimary) VALUES (11, 'My portfolio', null);

-- 1-4 are the user's default benchmarks; 5-15 are the sector benchmarks
INSERT INTO benchmark(ID, name, pricingSymbol, information) VALUES
 (1, 'Balanced 60/40', 'AOR', 'A fund holding about 60% stocks and 40% bonds; a yardstick for a whole portfolio.'),
 (2, 'Gold', 'GLD', 'The price of gold; a yardstick for alternative investments.'),
 (3, 'S&P 500', 'SPY', 'The 500 largest US companies; a yardstick for equities.'),
 (4, 'US Aggregate Bond', 'AGG', 'Investment-grade US bonds; a yardstick for bonds.'),
 (5, 'Communication Services Sector', 'XLC', 'S&P 500 communication services companies.'),
 (6, 'Consumer Discretionary Sector', 'XLY', 'S&P 500 consumer discretionary companies.'),
 (7, 'Consumer Staples Sector', 'XLP', 'S&P 500 consumer staples companies.'),
 (8, 'Energy Sector', 'XLE', 'S&P 500 energy companies.'),
 (9, 'Financials Sector', 'XLF', 'S&P 500 financial companies.'),
 (10, 'Health Care Sector', 'XLV', 'S&P 500 health care companies.'),
 (11, 'Industrials Sector', 'XLI', 'S&P 500 industrial companies.'),
 (12, 'Information Technology Sector', 'XLK', 'S&P 500 information technology companies.'),
 (13, 'Materials Sector', 'XLB', 'S&P 500 materials companies.'),
 (14, 'Real Estate Sector', 'XLRE', 'S&P 500 real estate companies.'),
 (15, 'Utilities Sector', 'XLU', 'S&P 500 utility companies.');

INSERT INTO userSetting(benchmarkIDPortfolio, benchmarkIDAlternative, benchmarkIDEquity, benchmarkIDBond
  , riskDrawDownPct, riskPreferredReturnPct, tradePctSignificant, usingDemo)
  VALUES (1, 2, 3, 4, 0.5, 0, 25, 0);

-- one row for each value of global.assetType
INSERT INTO assetType(ID, code, name, class, positionCategory, positionSort, priceMultiplier) VALUES
 (-1, 'UNK', '<unknown>', '<unknown>', '<unknown>', 99, 1),
 (1, 'CS', 'Common Stock', 'Equity', 'Equity', 1, 1),
 (2, 'ETF', 'Exchange Traded Fund', 'Equity', 'Equity', 2, 1),
 (3, 'MF', 'Mutual Fund', 'Equity', 'Equity', 3, 1),
 (4, 'CASH', 'Cash', 'Cash', 'Cash', 20, 1),
 (5, 'MM', 'Money Market', 'Cash', 'Cash', 21, 1),
 (6, 'CB', 'Corporate Bond', 'Bond', 'Bond', 10, 1),
 (7, 'MB', 'Municipal Bond', 'Bond', 'Bond', 11, 1),
 (8, 'TB', 'Treasury Bond', 'Bond', 'Bond', 12, 1),
 (9, 'ADR', 'American Depositary Receipt', 'Equity', 'Equity', 4, 1),
 (10, 'LP', 'Limited Partnership', 'Alternative', 'Alternative', 15, 1),
 (11, 'REIT', 'Real Estate Investment Trust', 'Alternative', 'Alternative', 16, 1),
 (13, 'MBR', 'Municipal Bond Revenue', 'Bond', 'Bond', 13, 1),
 (14, 'MBI', 'Municipal Bond Insured', 'Bond', 'Bond', 14, 1),
 (15, 'MBU', 'Municipal Bond Uninsured', 'Bond', 'Bond', 15, 1);

-- -1 is the cash adjustment (pending trades, user entries), -2 the cash balance
INSERT INTO asset(ID, symbol, cusip, name, sector, assetTypeID) VALUES
 (-1, 'CASH', '', 'CASH ADJ', '', 4),
 (-2, '', '', 'CASH', '', 4);

INSERT INTO importSetting(importType) VALUES ('merrill'), ('quicken'), ('tdameritrade');

-- names as securityDataRetrieval sets asset.sector
INSERT INTO sector(ID, name, shortName, sortID, benchmarkID) VALUES
 (1, 'Communication Services', 'Communication', 1, 5),
 (2, 'Consumer Discretionary', 'Discretionary', 2, 6),
 (3, 'Consumer Staples', 'Staples', 3, 7),
 (4, 'Energy', 'Energy', 4, 8),
 (5, 'Financials', 'Financials', 5, 9),
 (6, 'Health Care', 'Health Care', 6, 10),
 (7, 'Industrials', 'Industrials', 7, 11),
 (8, 'Information Technology', 'Technology', 8, 12),
 (9, 'Materials', 'Materials', 9, 13),
 (10, 'Real Estate', 'Real Estate', 10, 14),
 (11, 'Utilities', 'Utilities', 11, 15);

INSERT INTO country(ID, name, code, sortID) VALUES
 (1, 'United States', 'US', 0),
 (2, 'Canada', 'CA', 1),
 (3, 'United Kingdom', 'GB', 1),
 (4, 'Germany', 'DE', 1),
 (5, 'France', 'FR', 1),
 (6, 'Switzerland', 'CH', 1),
 (7, 'Netherlands', 'NL', 1),
 (8, 'Japan', 'JP', 1),
 (9, 'China', 'CN', 1),
 (10, 'Taiwan', 'TW', 1),
 (11, 'India', 'IN', 1),
 (12, 'Australia', 'AU', 1),
 (13, 'Brazil', 'BR', 1),
 (14, 'Mexico', 'MX', 1),
 (15, 'South Korea', 'KR', 1);
