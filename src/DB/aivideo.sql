-- AI 视频工作站数据库结构（MySQL / MariaDB）
-- 载入：mysql -u root aivideo < DB/aivideo.sql

SET NAMES utf8mb4;

-- 摄像头
CREATE TABLE IF NOT EXISTS camera (
  id INT AUTO_INCREMENT PRIMARY KEY,
  uid VARCHAR(64) NOT NULL DEFAULT '',
  url VARCHAR(255) NOT NULL DEFAULT '',
  ip VARCHAR(64) NOT NULL DEFAULT '',
  port VARCHAR(16) NOT NULL DEFAULT '',
  user VARCHAR(64) NOT NULL DEFAULT '',
  password VARCHAR(64) NOT NULL DEFAULT '',
  status INT NOT NULL DEFAULT 1,
  name VARCHAR(64) NOT NULL DEFAULT '',
  description VARCHAR(255) NOT NULL DEFAULT '',
  code VARCHAR(64) NOT NULL DEFAULT '',
  type VARCHAR(32) NOT NULL DEFAULT '',
  purpose VARCHAR(64) NOT NULL DEFAULT '',
  ai_code VARCHAR(64) NOT NULL DEFAULT '',
  ai_ip VARCHAR(64) NOT NULL DEFAULT '',
  ai_port VARCHAR(16) NOT NULL DEFAULT '',
  ai_user VARCHAR(64) NOT NULL DEFAULT '',
  ai_passwd VARCHAR(64) NOT NULL DEFAULT '',
  department VARCHAR(64) NOT NULL DEFAULT '',
  position VARCHAR(128) NOT NULL DEFAULT '',
  stream_type VARCHAR(16) NOT NULL DEFAULT '',
  x INT NOT NULL DEFAULT 0,
  y INT NOT NULL DEFAULT 0,
  chanel INT NOT NULL DEFAULT 1,
  chn INT NOT NULL DEFAULT 0,
  onvif_chn INT NOT NULL DEFAULT 0,
  is_ai INT NOT NULL DEFAULT 0,
  is_voice INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

-- 分析主机
CREATE TABLE IF NOT EXISTS aiboard (
  id INT AUTO_INCREMENT PRIMARY KEY,
  code VARCHAR(64) NOT NULL DEFAULT '',
  name VARCHAR(64) NOT NULL DEFAULT '',
  description VARCHAR(255) NOT NULL DEFAULT '',
  status INT NOT NULL DEFAULT 1,
  address VARCHAR(128) NOT NULL DEFAULT '',
  ip VARCHAR(64) NOT NULL DEFAULT '',
  port VARCHAR(16) NOT NULL DEFAULT '',
  user VARCHAR(64) NOT NULL DEFAULT '',
  password VARCHAR(64) NOT NULL DEFAULT '',
  chanel_count INT NOT NULL DEFAULT 0,
  brand VARCHAR(32) NOT NULL DEFAULT '',
  chanels TEXT,
  purpose VARCHAR(64) NOT NULL DEFAULT ''
) DEFAULT CHARSET = utf8mb4;

-- 用户
CREATE TABLE IF NOT EXISTS users (
  id INT AUTO_INCREMENT PRIMARY KEY,
  code VARCHAR(64) NOT NULL DEFAULT '',
  name VARCHAR(64) NOT NULL DEFAULT '',
  password VARCHAR(128) NOT NULL DEFAULT '',
  role VARCHAR(32) NOT NULL DEFAULT '',
  url VARCHAR(255) NOT NULL DEFAULT '',
  telephone VARCHAR(32) NOT NULL DEFAULT '',
  email VARCHAR(64) NOT NULL DEFAULT '',
  department VARCHAR(64) NOT NULL DEFAULT '',
  status INT NOT NULL DEFAULT 1,
  is_receive INT NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

-- 初始用户：admin，密码 admin（按 Password.Encode 编码存放）
INSERT INTO users (code, name, password, role, status)
  SELECT 'admin', '管理员', 'Ke5jO/n/Nd4=', 'admin', 1 FROM DUAL
  WHERE NOT EXISTS (SELECT 1 FROM users WHERE code = 'admin');

-- 实时报警
CREATE TABLE IF NOT EXISTS real_alarm (
  id INT AUTO_INCREMENT PRIMARY KEY,
  status INT NOT NULL DEFAULT 1,
  camera VARCHAR(64) NOT NULL DEFAULT '',
  ai_code VARCHAR(64) NOT NULL DEFAULT '',
  ai_name VARCHAR(64) NOT NULL DEFAULT '',
  ai_chanel VARCHAR(16) NOT NULL DEFAULT '',
  seq VARCHAR(32) NOT NULL DEFAULT '',
  type VARCHAR(32) NOT NULL DEFAULT '',
  time DATETIME(3),
  alarm_picture VARCHAR(255) NOT NULL DEFAULT '',
  message LONGTEXT,
  notice_time VARCHAR(32) NOT NULL DEFAULT '',
  is_notice VARCHAR(8) NOT NULL DEFAULT '',
  upload_time VARCHAR(32) NOT NULL DEFAULT '',
  is_upload VARCHAR(8) NOT NULL DEFAULT '',
  alarm_type VARCHAR(32) NOT NULL DEFAULT '',
  start_time VARCHAR(32) NOT NULL DEFAULT '',
  stop_time VARCHAR(32) NOT NULL DEFAULT '',
  image_id VARCHAR(128) NOT NULL DEFAULT '',
  alarm_desc VARCHAR(255) NOT NULL DEFAULT '',
  alarm_grade VARCHAR(16) NOT NULL DEFAULT '',
  count VARCHAR(16) NOT NULL DEFAULT '',
  boxes TEXT,
  steps TEXT,
  zones TEXT,
  `lines` TEXT
) DEFAULT CHARSET = utf8mb4;

-- 报警历史（BackupAlarm 移入）
CREATE TABLE IF NOT EXISTS real_alarm_history LIKE real_alarm;

-- 报警图片
CREATE TABLE IF NOT EXISTS picture (
  id INT AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(128) NOT NULL DEFAULT '',
  picture LONGTEXT
) DEFAULT CHARSET = utf8mb4;

-- 煤量
CREATE TABLE IF NOT EXISTS coal_weight (
  id INT AUTO_INCREMENT PRIMARY KEY,
  status INT NOT NULL DEFAULT 1,
  camera VARCHAR(64) NOT NULL DEFAULT '',
  ai_code VARCHAR(64) NOT NULL DEFAULT '',
  ai_chanel VARCHAR(16) NOT NULL DEFAULT '',
  seq VARCHAR(32) NOT NULL DEFAULT '',
  time DATETIME(3),
  message LONGTEXT,
  per_volume DOUBLE,
  volume DOUBLE,
  speed DOUBLE,
  volume_ts BIGINT
) DEFAULT CHARSET = utf8mb4;

-- 激光测距和人数统计
CREATE TABLE IF NOT EXISTS laser_distance (
  id INT AUTO_INCREMENT PRIMARY KEY,
  status INT NOT NULL DEFAULT 1,
  camera VARCHAR(64) NOT NULL DEFAULT '',
  ai_code VARCHAR(64) NOT NULL DEFAULT '',
  ai_name VARCHAR(64) NOT NULL DEFAULT '',
  ai_chanel VARCHAR(16) NOT NULL DEFAULT '',
  seq VARCHAR(32) NOT NULL DEFAULT '',
  type VARCHAR(32) NOT NULL DEFAULT '',
  time DATETIME(3),
  message LONGTEXT,
  notice_time VARCHAR(32) NOT NULL DEFAULT '',
  is_notice VARCHAR(8) NOT NULL DEFAULT '',
  upload_time VARCHAR(32) NOT NULL DEFAULT '',
  is_upload VARCHAR(8) NOT NULL DEFAULT '',
  distance VARCHAR(32),
  unit VARCHAR(16),
  plate VARCHAR(32),
  plate_type VARCHAR(32)
) DEFAULT CHARSET = utf8mb4;

-- 车牌识别（与激光测距同列，WriteCarPlate 写 plate、plate_type）
CREATE TABLE IF NOT EXISTS car_plate LIKE laser_distance;

-- 操作日志
CREATE TABLE IF NOT EXISTS logs (
  id INT AUTO_INCREMENT PRIMARY KEY,
  operator INT NOT NULL DEFAULT 0,
  position VARCHAR(64) NOT NULL DEFAULT '',
  module VARCHAR(64) NOT NULL DEFAULT '',
  type VARCHAR(64) NOT NULL DEFAULT '',
  data TEXT,
  host VARCHAR(64) NOT NULL DEFAULT '',
  time DATETIME,
  operator_name VARCHAR(64) NOT NULL DEFAULT '',
  url VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET = utf8mb4;

-- 按 IP 取摄像头名称和位置（每个 IP 一行）
CREATE OR REPLACE VIEW v_camera_ip AS
  SELECT ip, MAX(name) AS name, MAX(position) AS position FROM camera WHERE status <> 0 GROUP BY ip;

CREATE OR REPLACE VIEW v_real_alarm AS
  SELECT a.*, c.name, a.camera AS ip, c.position
  FROM real_alarm a LEFT JOIN v_camera_ip c ON c.ip = a.camera;

CREATE OR REPLACE VIEW v_coal_weight AS
  SELECT w.*, w.camera AS ip, c.position
  FROM coal_weight w LEFT JOIN v_camera_ip c ON c.ip = w.camera;

CREATE OR REPLACE VIEW v_laser_distance AS
  SELECT d.*, c.ip, c.position
  FROM laser_distance d LEFT JOIN camera c ON c.code = d.camera AND c.status <> 0;

CREATE OR REPLACE VIEW v_people_count AS
  SELECT d.id, d.status, d.camera, d.ai_code, d.ai_chanel, d.seq, d.time, d.message, d.distance AS count, c.ip, c.position
  FROM laser_distance d LEFT JOIN camera c ON c.code = d.camera AND c.status <> 0;

CREATE OR REPLACE VIEW v_car_plate AS
  SELECT d.*, c.ip, c.position
  FROM car_plate d LEFT JOIN camera c ON c.code = d.camera AND c.status <> 0;

-- 把早于 days 天的报警移到历史表
DROP PROCEDURE IF EXISTS BackupAlarm;
DELIMITER //
CREATE PROCEDURE BackupAlarm(IN days INT)
BEGIN
  DECLARE cutoff DATETIME DEFAULT NOW() - INTERVAL days DAY;
  INSERT INTO real_alarm_history SELECT * FROM real_alarm WHERE time < cutoff;
  DELETE FROM real_alarm WHERE time < cutoff;
END //
DELIMITER ;
