CREATE TABLE IF NOT EXISTS TransactionLog (
  sDealerId VARCHAR(50) NOT NULL,
  sGroupId VARCHAR(50) NOT NULL,
  sClientId VARCHAR(50),
  nMarketSegmentId INT,
  nToken INT,
  nOrderDate BIGINT,
  nDealerOrderNo BIGINT,
  nExchangeOrderId BIGINT,
  sIVRSessionId VARCHAR(100),
  sIVRFileName VARCHAR(255),
  strIVRDateTime VARCHAR(30),
  strCallerId VARCHAR(30),
  strClientName VARCHAR(100),
  strRemarks VARCHAR(255),
  strLastUpdateTime VARCHAR(30)
);

DROP PROCEDURE IF EXISTS stp_GetTransactionLogDetails;
CREATE PROCEDURE stp_GetTransactionLogDetails(IN pDealerId VARCHAR(50), IN pGroupId VARCHAR(50))
  SELECT * FROM TransactionLog WHERE sDealerId = pDealerId AND sGroupId = pGroupId ORDER BY nDealerOrderNo;
