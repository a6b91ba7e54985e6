-- Stand-in for the vendor's patch server's database: a few published patches of product U8, version 8.61
-- (publishtype 11 = published). web.sh loads it into the patch server stand-in's own sp.mdb; the patch
-- files are in warehouse/ beside this file.
INSERT INTO SPPublishInfo VALUES('1001','KB-U861-1-20240105-P1001','U8','8.61','gl','zh-CN',1,1,1,0,1,'','KB-U861-1-20240105-P1001.msi','2024-01-05 10:00:00','总账凭证打印修正','11','P1001','总账凭证打印时金额显示错误','');
INSERT INTO SPPublishInfo VALUES('1002','KB-U861-2-20240210-P1002','U8','8.61','ar','zh-CN',1,1,1,0,1,'','KB-U861-2-20240210-P1002.msi','2024-02-10 10:00:00','应收款核销修正','11','P1002','应收款核销后余额不正确','KB-U861-1-20240105-P1001');
INSERT INTO SPPublishInfo VALUES('1003','KB-U861-3-20240315-P1003','U8','8.61','gl|ar','zh-CN',1,1,13,0,1,'','KB-U861-3-20240315-P1003.msi','2024-03-15 10:00:00','总账与应收数据同步','11','P1003','应用服务器与客户端数据不一致','');
INSERT INTO SPPublishInfo VALUES('1004','CP-U861-1-20240401-P1004','U8','8.61','fa','zh-CN',1,1,1,0,1,'','CP-U861-1-20240401-P1004.msi','2024-04-01 10:00:00','固定资产累计补丁','11','P1004','固定资产折旧计算错误','');
INSERT INTO SPPublishInfo VALUES('1005','KB-U861-4-20240501-P1005','U8','8.61','gl','zh-CN',2,2,1,1,1,'','KB-U861-4-20240501-P1005.msi','2024-05-01 10:00:00','总账紧急修正','11','','','');
INSERT INTO SPPublishInfo VALUES('1006','KB-U861-5-20240601-P1006','U8','8.61','gl','zh-CN',1,1,1,0,1,'','KB-U861-5-20240601-P1006.msi','2024-06-01 10:00:00','尚未发布的补丁','0','P1006','未发布','');
