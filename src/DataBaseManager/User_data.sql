CREATE TABLE IF NOT EXISTS  [user]([user_id] VARCHAR(10),[user_name] VARCHAR(40),[user_pass] VARCHAR(40),[user_nick] VARCHAR(40),[user_email] VARCHAR(40),[list_rank] INTEGER);
CREATE TABLE IF NOT EXISTS  [smalluser]([main_id] VARCHAR(10),[user_id] VARCHAR(10),[user_name] VARCHAR(40),[user_pass] VARCHAR(40),[user_nick] VARCHAR(40),[user_email] VARCHAR(40));
CREATE TABLE IF NOT EXISTS  [game]([game_id] VARCHAR(10),[game_name] VARCHAR(40),[game_host] VARCHAR(10),[game_type] VARCHAR(40));
