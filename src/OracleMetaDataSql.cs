/*
 * Holds the Oracle SQL text used to list database sessions, read one session's SQL statements and
 * statistics, and kill, disconnect or trace a session. Almost every statement comes in a
 * single-instance form over V$ views and a RAC form over GV$ views. The RAC form adds
 * INSTANCE_NAME and matches rows on INST_ID. Placeholders such as {0}, {1} and {2} are
 * composite-format items; in the RAC queries {0} is the SID and {1} the instance id. The statement
 * queries return a HASH_VALUE column, the same column the SQL pieces queries filter on.
 */
namespace Devart.DbForge.SessionManager.Oracle
{
    public static class OracleMetaDataSql
    {
        /// <summary>
        /// USERNAME IS NOT NULL leaves out Oracle background processes, which have no user name.
        /// RTRIM strips trailing blanks from MACHINE.
        /// </summary>
        public const string Sessions = @"SELECT USERNAME, SID, SERIAL#, STATUS, OSUSER, RTRIM(MACHINE, ' ') AS MACHINE, PROGRAM, SCHEMANAME, SQL_ADDRESS, SQL_HASH_VALUE, LOGON_TIME
FROM V$SESSION
WHERE USERNAME IS NOT NULL";

        /// <summary>
        /// Comma join on INST_ID: a session row appears only when its instance also has a row in
        /// GV$INSTANCE.
        /// </summary>
        public const string SessionsRac = @"SELECT i.INST_ID, i.INSTANCE_NAME, s.USERNAME, s.SID, s.SERIAL#, s.STATUS, s.OSUSER, RTRIM(s.MACHINE, ' ') AS MACHINE, s.PROGRAM, s.SCHEMANAME, s.SQL_ADDRESS, s.SQL_HASH_VALUE, s.LOGON_TIME
FROM GV$SESSION s, GV$INSTANCE i
WHERE i.INST_ID = s.INST_ID AND s.USERNAME IS NOT NULL";

        /// <summary>
        /// Unlike Sessions, this has no USERNAME filter, so background sessions appear too, with
        /// every V$SESSION column.
        /// </summary>
        public const string SessionsFull = @"SELECT * FROM V$SESSION";

        public const string SessionsRacFull = @"SELECT i.INSTANCE_NAME, s.* FROM GV$SESSION s, GV$INSTANCE i WHERE i.INST_ID = s.INST_ID";

        /// <summary>
        /// Rows come from three sources: the current statement (type 0), the previous one (type 1)
        /// and open cursors (type 2, grouped so each hash and cursor type pair appears once). A
        /// hash of 0 is skipped because it means no statement. The inner join to child cursor 0 in
        /// V$SQL drops hashes whose text is no longer found. SQL_TEXT is cut to its first 60
        /// characters. Within type 2, 'OPEN PL/SQL' cursors sort before 'OPEN', and other cursor
        /// types come last.
        /// </summary>
        public const string SessionSqlStatements11 = @"SELECT s.*, vsql.SQL_TEXT, vsql.SQL_FULLTEXT FROM (
  SELECT SQL_HASH_VALUE AS HASH_VALUE, 0 AS STATEMENT_TYPE, 'CURRENT QUERY' AS CURSOR_TYPE FROM V$SESSION WHERE SQL_HASH_VALUE != 0 AND SID = {0}
  UNION ALL
  SELECT PREV_HASH_VALUE AS HASH_VALUE, 1 AS STATEMENT_TYPE, 'LAST QUERY' AS CURSOR_TYPE FROM V$SESSION WHERE PREV_HASH_VALUE != 0 AND SID = {0}
  UNION ALL
  (SELECT HASH_VALUE, 2 AS STATEMENT_TYPE, CURSOR_TYPE FROM V$OPEN_CURSOR WHERE SID = {0} GROUP BY HASH_VALUE, CURSOR_TYPE)
) s
JOIN (SELECT HASH_VALUE, SUBSTR(SQL_TEXT, 1, 60) AS SQL_TEXT, SQL_FULLTEXT FROM V$SQL WHERE CHILD_NUMBER = 0) vsql
  ON vsql.HASH_VALUE = s.HASH_VALUE
ORDER BY
  s.STATEMENT_TYPE, DECODE(s.CURSOR_TYPE, 'OPEN PL/SQL', 1, 'OPEN', 2, 3)";

        /// <summary>
        /// Same as SessionSqlStatements11, but restricted to SID {0} on instance {1}. The join to
        /// GV$SQL also matches INST_ID, so text from another instance's shared pool is not
        /// attached.
        /// </summary>
        public const string SessionSqlStatementsRac11 = @"SELECT i.INSTANCE_NAME, s.*, vsql.SQL_TEXT, vsql.SQL_FULLTEXT FROM (
  SELECT INST_ID, SQL_HASH_VALUE AS HASH_VALUE, 0 AS STATEMENT_TYPE, 'CURRENT QUERY' AS CURSOR_TYPE FROM GV$SESSION WHERE SQL_HASH_VALUE != 0 AND SID = {0} AND INST_ID = {1}
  UNION ALL
  SELECT INST_ID, PREV_HASH_VALUE AS HASH_VALUE, 1 AS STATEMENT_TYPE, 'LAST QUERY' AS CURSOR_TYPE FROM GV$SESSION WHERE PREV_HASH_VALUE != 0 AND SID = {0} AND INST_ID = {1}
  UNION ALL
  (SELECT INST_ID, HASH_VALUE, 2 AS STATEMENT_TYPE, CURSOR_TYPE FROM GV$OPEN_CURSOR WHERE SID = {0} AND INST_ID = {1} GROUP BY INST_ID, HASH_VALUE, CURSOR_TYPE)
) s
JOIN (SELECT INST_ID, HASH_VALUE, SUBSTR(SQL_TEXT, 1, 60) AS SQL_TEXT, SQL_FULLTEXT FROM GV$SQL WHERE CHILD_NUMBER = 0) vsql
  ON vsql.HASH_VALUE = s.HASH_VALUE AND vsql.INST_ID = s.INST_ID
JOIN GV$INSTANCE i
  ON i.INST_ID = s.INST_ID
ORDER BY
  s.STATEMENT_TYPE, DECODE(s.CURSOR_TYPE, 'OPEN PL/SQL', 1, 'OPEN', 2, 3)";

        /// <summary>
        /// Open cursors get a NULL CURSOR_TYPE and are grouped by hash alone, so each open
        /// statement appears once. Ordering is by STATEMENT_TYPE only.
        /// </summary>
        public const string SessionSqlStatements10 = @"SELECT s.*, vsql.SQL_TEXT, vsql.SQL_FULLTEXT FROM (
  SELECT SQL_HASH_VALUE AS HASH_VALUE, 0 AS STATEMENT_TYPE, 'CURRENT QUERY' AS CURSOR_TYPE FROM V$SESSION WHERE SQL_HASH_VALUE != 0 AND SID = {0}
  UNION ALL
  SELECT PREV_HASH_VALUE AS HASH_VALUE, 1 AS STATEMENT_TYPE, 'LAST QUERY' AS CURSOR_TYPE FROM V$SESSION WHERE PREV_HASH_VALUE != 0 AND SID = {0}
  UNION ALL
  (SELECT HASH_VALUE, 2 AS STATEMENT_TYPE, NULL AS CURSOR_TYPE FROM V$OPEN_CURSOR WHERE SID = {0} GROUP BY HASH_VALUE)
) s
JOIN (SELECT HASH_VALUE, SUBSTR(SQL_TEXT, 1, 60) AS SQL_TEXT, SQL_FULLTEXT FROM V$SQL WHERE CHILD_NUMBER = 0) vsql
  ON vsql.HASH_VALUE = s.HASH_VALUE
ORDER BY
  s.STATEMENT_TYPE";

        /// <summary>
        /// RAC form of SessionSqlStatements10, with SID {0} on instance {1} and GV$SQL matched on
        /// both hash and instance.
        /// </summary>
        public const string SessionSqlStatementsRac10 = @"SELECT i.INSTANCE_NAME, s.*, vsql.SQL_TEXT, vsql.SQL_FULLTEXT FROM (
  SELECT INST_ID, SQL_HASH_VALUE AS HASH_VALUE, 0 AS STATEMENT_TYPE, 'CURRENT QUERY' AS CURSOR_TYPE FROM GV$SESSION WHERE SQL_HASH_VALUE != 0 AND SID = {0} AND INST_ID = {1}
  UNION ALL
  SELECT INST_ID, PREV_HASH_VALUE AS HASH_VALUE, 1 AS STATEMENT_TYPE, 'LAST QUERY' AS CURSOR_TYPE FROM GV$SESSION WHERE PREV_HASH_VALUE != 0 AND SID = {0} AND INST_ID = {1}
  UNION ALL
  (SELECT INST_ID, HASH_VALUE, 2 AS STATEMENT_TYPE, NULL AS CURSOR_TYPE FROM GV$OPEN_CURSOR WHERE SID = {0} AND INST_ID = {1} GROUP BY INST_ID, HASH_VALUE)
) s
JOIN (SELECT INST_ID, HASH_VALUE, SUBSTR(SQL_TEXT, 1, 60) AS SQL_TEXT, SQL_FULLTEXT FROM GV$SQL WHERE CHILD_NUMBER = 0) vsql
  ON vsql.HASH_VALUE = s.HASH_VALUE AND vsql.INST_ID = s.INST_ID
JOIN GV$INSTANCE i
  ON i.INST_ID = s.INST_ID
ORDER BY
  s.STATEMENT_TYPE";

        /// <summary>
        /// Like SessionSqlStatements10, but with no SQL_FULLTEXT column and with the join written
        /// as a comma list filtered in WHERE.
        /// </summary>
        public const string SessionSqlStatements = @"SELECT s.*, vsql.SQL_TEXT FROM (
  SELECT SQL_HASH_VALUE AS HASH_VALUE, 0 AS STATEMENT_TYPE, 'CURRENT QUERY' AS CURSOR_TYPE FROM V$SESSION WHERE SQL_HASH_VALUE != 0 AND SID = {0}
  UNION ALL
  SELECT PREV_HASH_VALUE AS HASH_VALUE, 1 AS STATEMENT_TYPE, 'LAST QUERY' AS CURSOR_TYPE FROM V$SESSION WHERE PREV_HASH_VALUE != 0 AND SID = {0}
  UNION ALL
  (SELECT HASH_VALUE, 2 AS STATEMENT_TYPE, NULL AS CURSOR_TYPE FROM V$OPEN_CURSOR WHERE SID = {0} GROUP BY HASH_VALUE)
) s, (SELECT HASH_VALUE, SUBSTR(SQL_TEXT, 1, 60) AS SQL_TEXT FROM V$SQL WHERE CHILD_NUMBER = 0) vsql
WHERE vsql.HASH_VALUE = s.HASH_VALUE
ORDER BY
  s.STATEMENT_TYPE";

        /// <summary>
        /// RAC form of SessionSqlStatements, joining the session rows, GV$SQL and GV$INSTANCE
        /// through WHERE conditions on hash and INST_ID.
        /// </summary>
        public const string SessionSqlStatementsRac = @"SELECT i.INSTANCE_NAME, s.*, vsql.SQL_TEXT FROM (
  SELECT INST_ID, SQL_HASH_VALUE AS HASH_VALUE, 0 AS STATEMENT_TYPE, 'CURRENT QUERY' AS CURSOR_TYPE FROM GV$SESSION WHERE SQL_HASH_VALUE != 0 AND SID = {0} AND INST_ID = {1}
  UNION ALL
  SELECT INST_ID, PREV_HASH_VALUE AS HASH_VALUE, 1 AS STATEMENT_TYPE, 'LAST QUERY' AS CURSOR_TYPE FROM GV$SESSION WHERE PREV_HASH_VALUE != 0 AND SID = {0} AND INST_ID = {1}
  UNION ALL
  (SELECT INST_ID, HASH_VALUE, 2 AS STATEMENT_TYPE, NULL AS CURSOR_TYPE FROM GV$OPEN_CURSOR WHERE SID = {0} AND INST_ID = {1} GROUP BY INST_ID, HASH_VALUE)
) s, (SELECT INST_ID, HASH_VALUE, SUBSTR(SQL_TEXT, 1, 60) AS SQL_TEXT FROM GV$SQL WHERE CHILD_NUMBER = 0) vsql, GV$INSTANCE i
WHERE vsql.HASH_VALUE = s.HASH_VALUE AND vsql.INST_ID = s.INST_ID AND i.INST_ID = s.INST_ID
ORDER BY
  s.STATEMENT_TYPE";

        /// <summary>
        /// {0} must hold a comma-separated list of hash values for the IN clause. Rows are ordered
        /// by hash and then PIECE, so joining consecutive PIECE_SQL_TEXT values for one hash gives
        /// back that statement's full text.
        /// </summary>
        public const string SessionSqlPieces = @"SELECT
  HASH_VALUE, SQL_TEXT AS PIECE_SQL_TEXT
FROM V$SQLTEXT_WITH_NEWLINES
WHERE HASH_VALUE IN ({0})
ORDER BY HASH_VALUE, PIECE";

        /// <summary>
        /// Same as SessionSqlPieces, limited to instance {1}.
        /// </summary>
        public const string SessionSqlPiecesRac = @"SELECT
  HASH_VALUE, SQL_TEXT AS PIECE_SQL_TEXT
FROM GV$SQLTEXT_WITH_NEWLINES
WHERE HASH_VALUE IN ({0}) AND INST_ID = {1}
ORDER BY HASH_VALUE, PIECE";

        /// <summary>
        /// CLASS is a bit mask; each set bit adds its label followed by ', '. Oracle CONCAT takes
        /// only two arguments, which is why the calls are nested. RTRIM with ', ' then removes the
        /// trailing separator. Example: CLASS 9 = 1 + 8 gives 'User, Cache, ', which is trimmed to
        /// 'User, Cache'.
        /// </summary>
        public const string SessionStatistics = @"SELECT
  RTRIM(
    CONCAT(DECODE(BITAND(names.CLASS, 1), 1, 'User, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 2), 2, 'Redo, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 4), 4, 'Enqueue, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 8), 8, 'Cache, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 16), 16, 'OS, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 32), 32, 'Real Application Clusters, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 64), 64, 'SQL, ', ''),
  DECODE(BITAND(names.CLASS, 128), 128, 'Debug, ', '')))))))), ', ') AS class_name,
  names.NAME AS stat_name,
  stats.VALUE
FROM V$SESSTAT stats, V$STATNAME names
WHERE stats.SID = {0} AND names.STATISTIC# = stats.STATISTIC#
ORDER BY stats.STATISTIC#";

        /// <summary>
        /// The statistic names are also joined on INST_ID. Without that, each statistic would be
        /// repeated once for every instance that has a GV$STATNAME row with the same STATISTIC#.
        /// </summary>
        public const string SessionStatisticsRac = @"SELECT
  i.INSTANCE_NAME,
  RTRIM(
    CONCAT(DECODE(BITAND(names.CLASS, 1), 1, 'User, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 2), 2, 'Redo, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 4), 4, 'Enqueue, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 8), 8, 'Cache, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 16), 16, 'OS, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 32), 32, 'Real Application Clusters, ', ''),
    CONCAT(DECODE(BITAND(names.CLASS, 64), 64, 'SQL, ', ''),
  DECODE(BITAND(names.CLASS, 128), 128, 'Debug, ', '')))))))), ', ') AS class_name,
  names.NAME AS stat_name,
  stats.VALUE
FROM GV$SESSTAT stats, GV$STATNAME names, GV$INSTANCE i
WHERE stats.SID = {0} AND stats.INST_ID = {1} AND names.INST_ID = stats.INST_ID AND names.STATISTIC# = stats.STATISTIC# AND stats.INST_ID = i.INST_ID
ORDER BY stats.STATISTIC#";

        /// <summary>
        /// {0} is the SID and {1} the SERIAL#, the pair that Sessions returns for each row.
        /// </summary>
        public const string KillSession = @"ALTER SYSTEM KILL SESSION '{0}, {1}'";

        /// <summary>
        /// @{2} names the instance that owns the session, so the kill can reach a session on
        /// another RAC node.
        /// </summary>
        public const string KillSessionRac = @"ALTER SYSTEM KILL SESSION '{0}, {1}, @{2}'";

        /// <summary>
        /// POST_TRANSACTION lets the session's current transaction finish before the session is
        /// disconnected.
        /// </summary>
        public const string DisconnectSession = @"ALTER SYSTEM DISCONNECT SESSION '{0}, {1}' POST_TRANSACTION";

        /// <summary>
        /// Arguments are SID, SERIAL# and a PL/SQL boolean, so {2} must be formatted as the literal
        /// TRUE or FALSE.
        /// </summary>
        public const string SetSqlTraceSession = @"BEGIN SYS.DBMS_SYSTEM.SET_SQL_TRACE_IN_SESSION({0}, {1}, {2}); END;";
    }
}
