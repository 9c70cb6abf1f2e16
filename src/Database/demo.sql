-- Caldelix sample data, run after schema.sql (version 11, with its seed rows): a small
-- portfolio, shown while the real data file is empty or the user
-- turns the demo on.
--
-- Two accounts: 1 'DEMO-1001' Individual Brokerage, 2 'DEMO-2002' Roth IRA.
-- Position dates (8): the month-ends 2023-06-30, 2023-09-30, 2023-12-31, 2024-03-31,
-- 2024-06-30, 2024-09-30, 2024-12-31, 2025-03-31.
-- Assets: 1 APXT (stock, Information Technology), 2 NWHC (stock, Health Care),
--   3 HRBF (stock, Financials; bought new 2024-06-14), 4 SMEN (stock, Energy; sold out
--   2024-03-15), 5 BMIX (ETF, no sector; held in both accounts), 6 US Treasury note
--   (cusip 912828DM0, bond, pays interest), -2 cash in each account.
-- Activity: purchases (APXT, HRBF, BMIX), sales (all of SMEN, 40 of 100 NWHC),
--   dividends (NWHC, BMIX in both accounts, APXT), bond interest, two contributions and
--   one withdrawal.
-- Rules the figures follow (all as the importer's analysis steps would set them):
--   value = valueReported = quantity * price; unrealized = value - cost; accruedInterest 0.
--   priorValueDate = the previous position date; valueReportedPrior / pricePrior = that
--   date's valueReported / price for the same asset and account (null when the holding is
--   new, and on the first date).
--   cashFlow = -(sum of Purchase/Sale cash in (priorValueDate, positionDate]); 0 otherwise.
--   plUnrealized = quantity * (price - pricePrior), or valueReported - cost when there is
--   no prior price, or 0 when valueReported = cost (cash).
--   plRealized = (sale price - pricePrior) * shares sold; plDividend / plInterest = the
--   dividend / interest cash of the period; null when there is none.
--   Purchases are made at the previous date's price, so for every holding
--   valueReported = valueReportedPrior + cashFlow + plUnrealized + plRealized.
--   The sold-out holding keeps one row on the next date: valueReported 0, quantity null.

-- ---------------------------------------------------------------- the sample portfolio
UPDATE version SET dbTitle = 'Sample portfolio';

INSERT INTO account(ID, accountNumber, accountName, brokerID) VALUES
 (1, 'DEMO-1001', 'Individual Brokerage', 1),
 (2, 'DEMO-2002', 'Roth IRA', 1);

INSERT INTO asset(ID, symbol, cusip, name, sector, assetTypeID, countryID) VALUES
 (1, 'APXT', 'DEMO00011', 'Apex Technologies Inc', 'Information Technology', 1, 1),
 (2, 'NWHC', 'DEMO00029', 'Northwind Health Corp', 'Health Care', 1, 1),
 (3, 'HRBF', 'DEMO00037', 'Harbor Financial Corp', 'Financials', 1, 1),
 (4, 'SMEN', 'DEMO00045', 'Summit Energy Co', 'Energy', 1, 1),
 (5, 'BMIX', 'DEMO00052', 'Broad Market Index ETF', '', 2, 1),
 (6, '', '912828DM0', 'US Treasury Note 4% 2030', '', 8, 1);

-- 2023-06-30
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2023-06-30', null, 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 30, 100, null, 2400, 3000, 3000, null, 600, 0, 0, null, 600, null, null),
 ('2023-06-30', null, 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 100, 50, null, 4500, 5000, 5000, null, 500, 0, 0, null, 500, null, null),
 ('2023-06-30', null, 4, 1, 'DEMO-1001', 'Individual Brokerage', '', 'SMEN', 'DEMO00045', 'Summit Energy Co', 50, 80, null, 3000, 4000, 4000, null, 1000, 0, 0, null, 1000, null, null),
 ('2023-06-30', null, 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 200, null, 3600, 4000, 4000, null, 400, 0, 0, null, 400, null, null),
 ('2023-06-30', null, 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 30, 200, null, 5700, 6000, 6000, null, 300, 0, 0, null, 300, null, null),
 ('2023-06-30', null, 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 98, null, 9850, 9800, 9800, null, -50, 0, 0, null, -50, null, null),
 ('2023-06-30', null, -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 2000, 1, null, 2000, 2000, 2000, null, 0, 0, 0, null, 0, null, null),
 ('2023-06-30', null, -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 1000, 1, null, 1000, 1000, 1000, null, 0, 0, 0, null, 0, null, null);

-- 2023-09-30
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2023-09-30', '2023-06-30', 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 30, 110, 100, 2400, 3300, 3300, 3000, 900, 0, 0, null, 300, null, null),
 ('2023-09-30', '2023-06-30', 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 100, 48, 50, 4500, 4800, 4800, 5000, 300, 0, 0, null, -200, null, null),
 ('2023-09-30', '2023-06-30', 4, 1, 'DEMO-1001', 'Individual Brokerage', '', 'SMEN', 'DEMO00045', 'Summit Energy Co', 50, 85, 80, 3000, 4250, 4250, 4000, 1250, 0, 0, null, 250, null, null),
 ('2023-09-30', '2023-06-30', 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 205, 200, 3600, 4100, 4100, 4000, 500, 0, 0, null, 100, null, null),
 ('2023-09-30', '2023-06-30', 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 30, 205, 200, 5700, 6150, 6150, 6000, 450, 0, 0, null, 150, null, null),
 ('2023-09-30', '2023-06-30', 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 97, 98, 9850, 9700, 9700, 9800, -150, 0, 0, null, -100, null, 200),
 ('2023-09-30', '2023-06-30', -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 2000, 1, 1, 2000, 2000, 2000, 2000, 0, 0, 0, null, 0, null, null),
 ('2023-09-30', '2023-06-30', -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 1200, 1, 1, 1200, 1200, 1200, 1000, 0, 0, 0, null, 0, null, null);

-- 2023-12-31
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2023-12-31', '2023-09-30', 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 40, 120, 110, 3500, 4800, 4800, 3300, 1300, 0, 1100, null, 400, null, null),
 ('2023-12-31', '2023-09-30', 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 100, 52, 48, 4500, 5200, 5200, 4800, 700, 0, 0, null, 400, null, null),
 ('2023-12-31', '2023-09-30', 4, 1, 'DEMO-1001', 'Individual Brokerage', '', 'SMEN', 'DEMO00045', 'Summit Energy Co', 50, 90, 85, 3000, 4500, 4500, 4250, 1500, 0, 0, null, 250, null, null),
 ('2023-12-31', '2023-09-30', 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 215, 205, 3600, 4300, 4300, 4100, 700, 0, 0, null, 200, null, null),
 ('2023-12-31', '2023-09-30', 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 30, 215, 205, 5700, 6450, 6450, 6150, 750, 0, 0, null, 300, null, null),
 ('2023-12-31', '2023-09-30', 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 99, 97, 9850, 9900, 9900, 9700, 50, 0, 0, null, 200, null, null),
 ('2023-12-31', '2023-09-30', -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 900, 1, 1, 900, 900, 900, 2000, 0, 0, 0, null, 0, null, null),
 ('2023-12-31', '2023-09-30', -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 1200, 1, 1, 1200, 1200, 1200, 1200, 0, 0, 0, null, 0, null, null);

-- 2024-03-31
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2024-03-31', '2023-12-31', 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 40, 115, 120, 3500, 4600, 4600, 4800, 1100, 0, 0, null, -200, null, null),
 ('2024-03-31', '2023-12-31', 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 100, 55, 52, 4500, 5500, 5500, 5200, 1000, 0, 0, null, 300, 50, null),
 ('2024-03-31', '2023-12-31', 4, 1, 'DEMO-1001', 'Individual Brokerage', '', 'SMEN', 'DEMO00045', 'Summit Energy Co', null, 0, 90, null, null, 0, 4500, null, null, -4750, 250, 0, null, null),
 ('2024-03-31', '2023-12-31', 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 225, 215, 3600, 4500, 4500, 4300, 900, 0, 0, null, 200, null, null),
 ('2024-03-31', '2023-12-31', 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 30, 225, 215, 5700, 6750, 6750, 6450, 1050, 0, 0, null, 300, null, null),
 ('2024-03-31', '2023-12-31', 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 100, 99, 9850, 10000, 10000, 9900, 150, 0, 0, null, 100, null, 200),
 ('2024-03-31', '2023-12-31', -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 10700, 1, 1, 10700, 10700, 10700, 900, 0, 0, 0, null, 0, null, null),
 ('2024-03-31', '2023-12-31', -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 1400, 1, 1, 1400, 1400, 1400, 1200, 0, 0, 0, null, 0, null, null);

-- 2024-06-30
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2024-06-30', '2024-03-31', 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 40, 130, 115, 3500, 5200, 5200, 4600, 1700, 0, 0, null, 600, null, null),
 ('2024-06-30', '2024-03-31', 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 100, 54, 55, 4500, 5400, 5400, 5500, 900, 0, 0, null, -100, null, null),
 ('2024-06-30', '2024-03-31', 3, 1, 'DEMO-1001', 'Individual Brokerage', '', 'HRBF', 'DEMO00037', 'Harbor Financial Corp', 100, 40, null, 3800, 4000, 4000, null, 200, 0, 3800, null, 200, null, null),
 ('2024-06-30', '2024-03-31', 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 230, 225, 3600, 4600, 4600, 4500, 1000, 0, 0, null, 100, 40, null),
 ('2024-06-30', '2024-03-31', 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 30, 230, 225, 5700, 6900, 6900, 6750, 1200, 0, 0, null, 150, 60, null),
 ('2024-06-30', '2024-03-31', 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 99, 100, 9850, 9900, 9900, 10000, 50, 0, 0, null, -100, null, null),
 ('2024-06-30', '2024-03-31', -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 6940, 1, 1, 6940, 6940, 6940, 10700, 0, 0, 0, null, 0, null, null),
 ('2024-06-30', '2024-03-31', -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 4460, 1, 1, 4460, 4460, 4460, 1400, 0, 0, 0, null, 0, null, null);

-- 2024-09-30
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2024-09-30', '2024-06-30', 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 40, 140, 130, 3500, 5600, 5600, 5200, 2100, 0, 0, null, 400, null, null),
 ('2024-09-30', '2024-06-30', 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 60, 58, 54, 2700, 3480, 3480, 5400, 780, 0, -2280, 120, 240, null, null),
 ('2024-09-30', '2024-06-30', 3, 1, 'DEMO-1001', 'Individual Brokerage', '', 'HRBF', 'DEMO00037', 'Harbor Financial Corp', 100, 42, 40, 3800, 4200, 4200, 4000, 400, 0, 0, null, 200, null, null),
 ('2024-09-30', '2024-06-30', 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 240, 230, 3600, 4800, 4800, 4600, 1200, 0, 0, null, 200, null, null),
 ('2024-09-30', '2024-06-30', 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 45, 240, 230, 9150, 10800, 10800, 6900, 1650, 0, 3450, null, 450, null, null),
 ('2024-09-30', '2024-06-30', 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 101, 99, 9850, 10100, 10100, 9900, 250, 0, 0, null, 200, null, 200),
 ('2024-09-30', '2024-06-30', -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 9220, 1, 1, 9220, 9220, 9220, 6940, 0, 0, 0, null, 0, null, null),
 ('2024-09-30', '2024-06-30', -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 1210, 1, 1, 1210, 1210, 1210, 4460, 0, 0, 0, null, 0, null, null);

-- 2024-12-31
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2024-12-31', '2024-09-30', 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 40, 150, 140, 3500, 6000, 6000, 5600, 2500, 0, 0, null, 400, 30, null),
 ('2024-12-31', '2024-09-30', 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 60, 60, 58, 2700, 3600, 3600, 3480, 900, 0, 0, null, 120, null, null),
 ('2024-12-31', '2024-09-30', 3, 1, 'DEMO-1001', 'Individual Brokerage', '', 'HRBF', 'DEMO00037', 'Harbor Financial Corp', 100, 45, 42, 3800, 4500, 4500, 4200, 700, 0, 0, null, 300, null, null),
 ('2024-12-31', '2024-09-30', 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 250, 240, 3600, 5000, 5000, 4800, 1400, 0, 0, null, 200, null, null),
 ('2024-12-31', '2024-09-30', 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 45, 250, 240, 9150, 11250, 11250, 10800, 2100, 0, 0, null, 450, null, null),
 ('2024-12-31', '2024-09-30', 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 100, 101, 9850, 10000, 10000, 10100, 150, 0, 0, null, -100, null, null),
 ('2024-12-31', '2024-09-30', -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 7250, 1, 1, 7250, 7250, 7250, 9220, 0, 0, 0, null, 0, null, null),
 ('2024-12-31', '2024-09-30', -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 1210, 1, 1, 1210, 1210, 1210, 1210, 0, 0, 0, null, 0, null, null);

-- 2025-03-31
INSERT INTO position(positionDate, priorValueDate, assetID, accountID, accountNumber, accountName, securityNumber, symbol, cusip, assetName, quantity, price, pricePrior, cost, value, valueReported, valueReportedPrior, unrealized, accruedInterest, cashFlow, plRealized, plUnrealized, plDividend, plInterest) VALUES
 ('2025-03-31', '2024-12-31', 1, 1, 'DEMO-1001', 'Individual Brokerage', '', 'APXT', 'DEMO00011', 'Apex Technologies Inc', 40, 145, 150, 3500, 5800, 5800, 6000, 2300, 0, 0, null, -200, null, null),
 ('2025-03-31', '2024-12-31', 2, 1, 'DEMO-1001', 'Individual Brokerage', '', 'NWHC', 'DEMO00029', 'Northwind Health Corp', 60, 62, 60, 2700, 3720, 3720, 3600, 1020, 0, 0, null, 120, null, null),
 ('2025-03-31', '2024-12-31', 3, 1, 'DEMO-1001', 'Individual Brokerage', '', 'HRBF', 'DEMO00037', 'Harbor Financial Corp', 100, 44, 45, 3800, 4400, 4400, 4500, 600, 0, 0, null, -100, null, null),
 ('2025-03-31', '2024-12-31', 5, 1, 'DEMO-1001', 'Individual Brokerage', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 20, 245, 250, 3600, 4900, 4900, 5000, 1300, 0, 0, null, -100, null, null),
 ('2025-03-31', '2024-12-31', 5, 2, 'DEMO-2002', 'Roth IRA', '', 'BMIX', 'DEMO00052', 'Broad Market Index ETF', 45, 245, 250, 9150, 11025, 11025, 11250, 1875, 0, 0, null, -225, null, null),
 ('2025-03-31', '2024-12-31', 6, 2, 'DEMO-2002', 'Roth IRA', '', '', '912828DM0', 'US Treasury Note 4% 2030', 100, 99, 100, 9850, 9900, 9900, 10000, 50, 0, 0, null, -100, null, 200),
 ('2025-03-31', '2024-12-31', -2, 1, 'DEMO-1001', 'Individual Brokerage', '', '', '', 'CASH', 7250, 1, 1, 7250, 7250, 7250, 7250, 0, 0, 0, null, 0, null, null),
 ('2025-03-31', '2024-12-31', -2, 2, 'DEMO-2002', 'Roth IRA', '', '', '', 'CASH', 1410, 1, 1, 1410, 1410, 1410, 1210, 0, 0, 0, null, 0, null, null);

-- activity, with the columns analyzeActivity fills
INSERT INTO activity(ID, tradeDate, settlementDate, isPending, accountID, accountNumber, accountName, transactionType, typeDescription, transactionDescription, symbolCusip, quantity, price, cash, assetID, anaIsTrade, anaType, anaEntirePortfolio, anaPriorQuantity, anaPriorQuantityPort) VALUES
 (1, '2023-09-15', '2023-09-15', 0, 2, 'DEMO-2002', 'Roth IRA', 'DividendAndInterest', 'Interest', 'INTEREST: US TREASURY NOTE 4% 2030', '912828DM0', 0, null, 200, 6, 0, null, null, null, null),
 (2, '2023-12-11', '2023-12-11', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'SecurityTransactions', 'Purchase', 'BOUGHT APEX TECHNOLOGIES INC', 'APXT', 10, 110, -1100, 1, 1, 'changed', null, 30, 30),
 (3, '2024-03-08', '2024-03-08', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'FundTransfers', 'Contribution', 'DEPOSIT FROM BANK', '', 0, null, 5000, -2, 0, null, null, null, null),
 (4, '2024-03-15', '2024-03-15', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'SecurityTransactions', 'Sale', 'SOLD SUMMIT ENERGY CO', 'SMEN', -50, 95, 4750, 4, 1, 'closed', 1, 50, 50),
 (5, '2024-03-15', '2024-03-15', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'DividendAndInterest', 'Dividend', 'DIVIDEND: NORTHWIND HEALTH CORP', 'NWHC', 0, null, 50, 2, 0, null, null, null, null),
 (6, '2024-03-15', '2024-03-15', 0, 2, 'DEMO-2002', 'Roth IRA', 'DividendAndInterest', 'Interest', 'INTEREST: US TREASURY NOTE 4% 2030', '912828DM0', 0, null, 200, 6, 0, null, null, null, null),
 (7, '2024-06-10', '2024-06-10', 0, 2, 'DEMO-2002', 'Roth IRA', 'FundTransfers', 'Contribution', 'DEPOSIT FROM BANK', '', 0, null, 3000, -2, 0, null, null, null, null),
 (8, '2024-06-14', '2024-06-14', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'SecurityTransactions', 'Purchase', 'BOUGHT HARBOR FINANCIAL CORP', 'HRBF', 100, 38, -3800, 3, 1, 'new', 1, 0, 0),
 (9, '2024-06-20', '2024-06-20', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'DividendAndInterest', 'Dividend', 'DIVIDEND: BROAD MARKET INDEX ETF', 'BMIX', 0, null, 40, 5, 0, null, null, null, null),
 (10, '2024-06-20', '2024-06-20', 0, 2, 'DEMO-2002', 'Roth IRA', 'DividendAndInterest', 'Dividend', 'DIVIDEND: BROAD MARKET INDEX ETF', 'BMIX', 0, null, 60, 5, 0, null, null, null, null),
 (11, '2024-09-16', '2024-09-16', 0, 2, 'DEMO-2002', 'Roth IRA', 'SecurityTransactions', 'Purchase', 'BOUGHT BROAD MARKET INDEX ETF', 'BMIX', 15, 230, -3450, 5, 1, 'changed', null, 30, 50),
 (12, '2024-09-16', '2024-09-16', 0, 2, 'DEMO-2002', 'Roth IRA', 'DividendAndInterest', 'Interest', 'INTEREST: US TREASURY NOTE 4% 2030', '912828DM0', 0, null, 200, 6, 0, null, null, null, null),
 (13, '2024-09-20', '2024-09-20', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'SecurityTransactions', 'Sale', 'SOLD NORTHWIND HEALTH CORP', 'NWHC', -40, 57, 2280, 2, 1, 'changed', null, 100, 100),
 (14, '2024-12-10', '2024-12-10', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'FundTransfers', 'Withdrawal', 'TRANSFER TO BANK', '', 0, null, -2000, -2, 0, null, null, null, null),
 (15, '2024-12-16', '2024-12-16', 0, 1, 'DEMO-1001', 'Individual Brokerage', 'DividendAndInterest', 'Dividend', 'DIVIDEND: APEX TECHNOLOGIES INC', 'APXT', 0, null, 30, 1, 0, null, null, null, null),
 (16, '2025-03-14', '2025-03-14', 0, 2, 'DEMO-2002', 'Roth IRA', 'DividendAndInterest', 'Interest', 'INTEREST: US TREASURY NOTE 4% 2030', '912828DM0', 0, null, 200, 6, 0, null, null, null, null);

-- activitySummary, as createActivitySummary builds it (withdrawals to the bank are left out)
INSERT INTO activitySummary(ID, tradeDate, category, cash, number, section, categoryHTML, isMonthlyProcessed) VALUES
 (1, '2023-09-15', 'Interest', 200, 1, 'nontrade', null, 1),
 (2, '2023-12-11', 'Purchase', -1100, 1, 'trade', null, 1),
 (3, '2023-12-11', 'APXT : Apex Technologies Inc (Information Technology)', 0, 33, 'changed', '<a href=1>APXT : Apex Technologies Inc (Information Technology)</a>', 1),
 (4, '2024-03-08', 'Contribution', 5000, 1, 'nontrade', null, 1),
 (5, '2024-03-15', 'Sale', 4750, 1, 'trade', null, 1),
 (6, '2024-03-15', 'Dividend', 50, 1, 'nontrade', null, 1),
 (7, '2024-03-15', 'Interest', 200, 1, 'nontrade', null, 1),
 (8, '2024-03-15', 'SMEN : Summit Energy Co (Energy)', 0, 50, 'closed', '<a href=''4''>SMEN : Summit Energy Co (Energy)</a>', 1),
 (9, '2024-06-10', 'Contribution', 3000, 1, 'nontrade', null, 1),
 (10, '2024-06-14', 'Purchase', -3800, 1, 'trade', null, 1),
 (11, '2024-06-14', 'HRBF : Harbor Financial Corp (Financials)', 0, 100, 'new', '<a href=''3''>HRBF : Harbor Financial Corp (Financials)</a>', 1),
 (12, '2024-06-20', 'Dividend', 100, 2, 'nontrade', null, 1),
 (13, '2024-09-16', 'Purchase', -3450, 1, 'trade', null, 1),
 (14, '2024-09-16', 'Interest', 200, 1, 'nontrade', null, 1),
 (15, '2024-09-16', 'BMIX : Broad Market Index ETF', 0, 30, 'changed', '<a href=5>BMIX : Broad Market Index ETF</a>', 1),
 (16, '2024-09-20', 'Sale', 2280, 1, 'trade', null, 1),
 (17, '2024-09-20', 'NWHC : Northwind Health Corp (Health Care)', 0, -40, 'changed', '<a href=2>NWHC : Northwind Health Corp (Health Care)</a>', 1),
 (18, '2024-12-16', 'Dividend', 30, 1, 'nontrade', null, 1),
 (19, '2025-03-14', 'Interest', 200, 1, 'nontrade', null, 1);

-- summaryText, one row per month with activity
INSERT INTO summaryText(month, year, textTop, textBottom, textPerformPct, textPerformAmt, amountChange, amountValue) VALUES
 ('09', '2023', 'The value of your investments rose by $700 or 2.01% for an ending value of $35,500.<br/>
', '2023-09-15: Interest 912828DM0 $200.<br/>
', 'Total change 2.01%', 'Total change $700', 700, 35500),
 ('12', '2023', 'The value of your investments rose by $1,750 or 4.93% for an ending value of $37,250.<br/>
', '2023-12-11: Purchase APXT $1,100.<br/>
', 'Total change 4.93%', 'Total change $1,750', 1750, 37250),
 ('03', '2024', 'The value of your investments rose by $6,200 or 16.64% for an ending value of $43,450.<br/>
', '2024-03-08: Contribution cash $5,000.<br/>
2024-03-15: Sale SMEN $4,750.<br/>
2024-03-15: Dividend NWHC $50.<br/>
2024-03-15: Interest 912828DM0 $200.<br/>
', 'Total change 16.64%', 'Total change $6,200', 6200, 43450),
 ('06', '2024', 'The value of your investments rose by $3,950 or 9.09% for an ending value of $47,400.<br/>
', '2024-06-10: Contribution cash $3,000.<br/>
2024-06-14: Purchase HRBF $3,800.<br/>
2024-06-20: Dividend BMIX $40.<br/>
2024-06-20: Dividend BMIX $60.<br/>
', 'Total change 9.09%', 'Total change $3,950', 3950, 47400),
 ('09', '2024', 'The value of your investments rose by $2,010 or 4.24% for an ending value of $49,410.<br/>
', '2024-09-16: Purchase BMIX $3,450.<br/>
2024-09-16: Interest 912828DM0 $200.<br/>
2024-09-20: Sale NWHC $2,280.<br/>
', 'Total change 4.24%', 'Total change $2,010', 2010, 49410),
 ('12', '2024', 'The value of your investments fell by $600 or -1.21% for an ending value of $48,810.<br/>
', '2024-12-10: Withdrawal cash $2,000.<br/>
2024-12-16: Dividend APXT $30.<br/>
', 'Total change -1.21%', 'Total change $-600', -600, 48810),
 ('03', '2025', 'The value of your investments fell by $405 or -0.83% for an ending value of $48,405.<br/>
', '2025-03-14: Interest 912828DM0 $200.<br/>
', 'Total change -0.83%', 'Total change $-405', -405, 48405);

-- benchmarkPrice for every benchmark and position date (pctReturn in percent)
INSERT INTO benchmarkPrice(benchmarkID, positionDate, price, pricePrior, pctReturn) VALUES
 (1, '2023-06-30', 50, null, 0),
 (1, '2023-09-30', 49, 50, -2),
 (1, '2023-12-31', 52, 49, 6.122449),
 (1, '2024-03-31', 54, 52, 3.846154),
 (1, '2024-06-30', 55, 54, 1.851852),
 (1, '2024-09-30', 57, 55, 3.636364),
 (1, '2024-12-31', 56, 57, -1.754386),
 (1, '2025-03-31', 57, 56, 1.785714),
 (2, '2023-06-30', 180, null, 0),
 (2, '2023-09-30', 175, 180, -2.777778),
 (2, '2023-12-31', 190, 175, 8.571429),
 (2, '2024-03-31', 200, 190, 5.263158),
 (2, '2024-06-30', 215, 200, 7.5),
 (2, '2024-09-30', 240, 215, 11.627907),
 (2, '2024-12-31', 245, 240, 2.083333),
 (2, '2025-03-31', 280, 245, 14.285714),
 (3, '2023-06-30', 440, null, 0),
 (3, '2023-09-30', 430, 440, -2.272727),
 (3, '2023-12-31', 475, 430, 10.465116),
 (3, '2024-03-31', 520, 475, 9.473684),
 (3, '2024-06-30', 545, 520, 4.807692),
 (3, '2024-09-30', 570, 545, 4.587156),
 (3, '2024-12-31', 585, 570, 2.631579),
 (3, '2025-03-31', 560, 585, -4.273504),
 (4, '2023-06-30', 97, null, 0),
 (4, '2023-09-30', 94, 97, -3.092784),
 (4, '2023-12-31', 98, 94, 4.255319),
 (4, '2024-03-31', 97, 98, -1.020408),
 (4, '2024-06-30', 98, 97, 1.030928),
 (4, '2024-09-30', 101, 98, 3.061224),
 (4, '2024-12-31', 98, 101, -2.970297),
 (4, '2025-03-31', 99, 98, 1.020408),
 (5, '2023-06-30', 60, null, 0),
 (5, '2023-09-30', 63, 60, 5),
 (5, '2023-12-31', 69, 63, 9.52381),
 (5, '2024-03-31', 66, 69, -4.347826),
 (5, '2024-06-30', 72, 66, 9.090909),
 (5, '2024-09-30', 75, 72, 4.166667),
 (5, '2024-12-31', 78, 75, 4),
 (5, '2025-03-31', 75, 78, -3.846154),
 (6, '2023-06-30', 65, null, 0),
 (6, '2023-09-30', 66, 65, 1.538462),
 (6, '2023-12-31', 68, 66, 3.030303),
 (6, '2024-03-31', 67, 68, -1.470588),
 (6, '2024-06-30', 69, 67, 2.985075),
 (6, '2024-09-30', 70, 69, 1.449275),
 (6, '2024-12-31', 71, 70, 1.428571),
 (6, '2025-03-31', 70, 71, -1.408451),
 (7, '2023-06-30', 70, null, 0),
 (7, '2023-09-30', 72, 70, 2.857143),
 (7, '2023-12-31', 76, 72, 5.555556),
 (7, '2024-03-31', 74, 76, -2.631579),
 (7, '2024-06-30', 78, 74, 5.405405),
 (7, '2024-09-30', 80, 78, 2.564103),
 (7, '2024-12-31', 82, 80, 2.5),
 (7, '2025-03-31', 80, 82, -2.439024),
 (8, '2023-06-30', 75, null, 0),
 (8, '2023-09-30', 78, 75, 4),
 (8, '2023-12-31', 84, 78, 7.692308),
 (8, '2024-03-31', 81, 84, -3.571429),
 (8, '2024-06-30', 87, 81, 7.407407),
 (8, '2024-09-30', 90, 87, 3.448276),
 (8, '2024-12-31', 93, 90, 3.333333),
 (8, '2025-03-31', 90, 93, -3.225806),
 (9, '2023-06-30', 80, null, 0),
 (9, '2023-09-30', 81, 80, 1.25),
 (9, '2023-12-31', 83, 81, 2.469136),
 (9, '2024-03-31', 82, 83, -1.204819),
 (9, '2024-06-30', 84, 82, 2.439024),
 (9, '2024-09-30', 85, 84, 1.190476),
 (9, '2024-12-31', 86, 85, 1.176471),
 (9, '2025-03-31', 85, 86, -1.162791),
 (10, '2023-06-30', 85, null, 0),
 (10, '2023-09-30', 87, 85, 2.352941),
 (10, '2023-12-31', 91, 87, 4.597701),
 (10, '2024-03-31', 89, 91, -2.197802),
 (10, '2024-06-30', 93, 89, 4.494382),
 (10, '2024-09-30', 95, 93, 2.150538),
 (10, '2024-12-31', 97, 95, 2.105263),
 (10, '2025-03-31', 95, 97, -2.061856),
 (11, '2023-06-30', 90, null, 0),
 (11, '2023-09-30', 93, 90, 3.333333),
 (11, '2023-12-31', 99, 93, 6.451613),
 (11, '2024-03-31', 96, 99, -3.030303),
 (11, '2024-06-30', 102, 96, 6.25),
 (11, '2024-09-30', 105, 102, 2.941176),
 (11, '2024-12-31', 108, 105, 2.857143),
 (11, '2025-03-31', 105, 108, -2.777778),
 (12, '2023-06-30', 95, null, 0),
 (12, '2023-09-30', 96, 95, 1.052632),
 (12, '2023-12-31', 98, 96, 2.083333),
 (12, '2024-03-31', 97, 98, -1.020408),
 (12, '2024-06-30', 99, 97, 2.061856),
 (12, '2024-09-30', 100, 99, 1.010101),
 (12, '2024-12-31', 101, 100, 1),
 (12, '2025-03-31', 100, 101, -0.990099),
 (13, '2023-06-30', 100, null, 0),
 (13, '2023-09-30', 102, 100, 2),
 (13, '2023-12-31', 106, 102, 3.921569),
 (13, '2024-03-31', 104, 106, -1.886792),
 (13, '2024-06-30', 108, 104, 3.846154),
 (13, '2024-09-30', 110, 108, 1.851852),
 (13, '2024-12-31', 112, 110, 1.818182),
 (13, '2025-03-31', 110, 112, -1.785714),
 (14, '2023-06-30', 105, null, 0),
 (14, '2023-09-30', 108, 105, 2.857143),
 (14, '2023-12-31', 114, 108, 5.555556),
 (14, '2024-03-31', 111, 114, -2.631579),
 (14, '2024-06-30', 117, 111, 5.405405),
 (14, '2024-09-30', 120, 117, 2.564103),
 (14, '2024-12-31', 123, 120, 2.5),
 (14, '2025-03-31', 120, 123, -2.439024),
 (15, '2023-06-30', 110, null, 0),
 (15, '2023-09-30', 111, 110, 0.909091),
 (15, '2023-12-31', 113, 111, 1.801802),
 (15, '2024-03-31', 112, 113, -0.884956),
 (15, '2024-06-30', 114, 112, 1.785714),
 (15, '2024-09-30', 115, 114, 0.877193),
 (15, '2024-12-31', 116, 115, 0.869565),
 (15, '2025-03-31', 115, 116, -0.862069);
