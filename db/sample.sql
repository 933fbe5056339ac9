-- Sample data: GM gm1 (password gm123456) owns 22 areas of game 1; gm2 owns area 23.
INSERT INTO UserInfo (UserID, UserName, UserPwd, GroupID) VALUES (1, 'gm1', MD5('gm123456'), 1), (2, 'gm2', MD5('gm223456'), 2);
INSERT INTO Game (gID, GameName, Doff) VALUES (1, '热血传奇', 1);
INSERT INTO Game_Area (AreaName, gID, GMID, PointMax, `Condition`, Sqlstr)
  SELECT CONCAT(seq, '区'), 1, 1, 100, 0, 'UPDATE account SET vip=1' FROM seq_1_to_22;
INSERT INTO Game_Area (AreaID, AreaName, gID, GMID, PointMax, `Condition`, Sqlstr) VALUES (23, '他人一区', 1, 2, 100, 0, '');
INSERT INTO PayPlat (PayPlatID, PayPlatName, MD5Key, UserGroups) VALUES (1, '51支付', 'key51sample', '1,2'), (2, '易宝支付', 'keyyeepaysample', '1');
INSERT INTO GM_Pay (PayNum, GMID, AreaID, GameUser, PayPlatID, PayTime, Money, Points, CardNum, Status, IsHidden, IsSend, IsChange) VALUES
  ('S001', 1, 1, 'player01', 1, NOW() - INTERVAL 3 DAY, 100, 1000, ' ', 1, 0, 1, 1),
  ('S002', 1, 2, 'player02', 2, NOW() - INTERVAL 2 DAY, 50, 500, '1234567890,0987654321', 1, 0, 1, 0),
  ('S003', 1, 1, 'player01', 1, NOW() - INTERVAL 1 DAY, 30, 300, ' ', 1, 1, 0, 0),
  ('S004', 1, 1, 'player03', 1, NOW() - INTERVAL 1 DAY, 20, 200, ' ', 0, 0, 0, 0),
  ('S005', 2, 23, 'player09', 1, NOW() - INTERVAL 1 DAY, 80, 800, ' ', 1, 0, 1, 1),
  ('P001', 1, 1, 'player01', 1, NOW(), 100, 1000, ' ', 0, 0, 0, 0),
  ('P002', 1, 2, 'player02', 2, NOW(), 50, 500, '1234567890', 0, 0, 0, 0);
INSERT INTO Payment (PaymentNum, Status) VALUES ('P001', 0), ('P002', 0);
