/*
 * Checks with xUnit that the OracleMetaDataSql templates yield the expected SQL once formatted
 * with sample values. It covers the session list queries, the per-session statement, SQL piece and
 * statistics queries, and the kill, disconnect and trace commands. Tests use fixed numbers such as
 * SID 42, serial 1234 and instance 2. They then check for exact substrings, occurrence counts or
 * whole strings, and several also assert that no brace is left in the formatted text.
 */
using Devart.DbForge.SessionManager.Oracle;
using Xunit;

namespace Tests
{
    public class OracleMetaDataSqlTests
    {
        private static int Count(string text, string part)
        {
            // Splitting on the substring yields one more piece than there are matches, so
            // subtracting one counts the non-overlapping occurrences. For example, "a x b x" split
            // on "x" gives three parts, so the count is 2.
            return text.Split(part).Length - 1;
        }

        [Fact]
        public void ListSessions()
        {
            // The expected substrings contain "\n", so these checks depend on the templates
            // separating clauses with bare line feeds.
            Assert.Contains("FROM V$SESSION\nWHERE USERNAME IS NOT NULL", OracleMetaDataSql.Sessions);
            Assert.Contains("FROM GV$SESSION s, GV$INSTANCE i\nWHERE i.INST_ID = s.INST_ID AND s.USERNAME IS NOT NULL", OracleMetaDataSql.SessionsRac);
            // SessionsFull must equal the whole string, while the other three are checked only in
            // part.
            Assert.Equal("SELECT * FROM V$SESSION", OracleMetaDataSql.SessionsFull);
            Assert.EndsWith("FROM GV$SESSION s, GV$INSTANCE i WHERE i.INST_ID = s.INST_ID", OracleMetaDataSql.SessionsRacFull);
        }

        [Fact]
        public void SessionSqlStatementsFilterEveryPartBySidAndRacFormsJoinVsqlOnInstance()
        {
            // Each non-Rac statement template must filter three separate places by SID, so "SID =
            // 42" must occur exactly 3 times.
            foreach (var template in new[] { OracleMetaDataSql.SessionSqlStatements11, OracleMetaDataSql.SessionSqlStatements10, OracleMetaDataSql.SessionSqlStatements })
            {
                var sql = string.Format(template, 42);
                Assert.Equal(3, Count(sql, "SID = 42"));
                // string.Format turns an escaped "{{" into "{", so this also rules out literal
                // braces in the template.
                Assert.DoesNotContain("{", sql);
            }

            foreach (var template in new[] { OracleMetaDataSql.SessionSqlStatementsRac11, OracleMetaDataSql.SessionSqlStatementsRac10, OracleMetaDataSql.SessionSqlStatementsRac })
            {
                // Rac templates take the SID as {0} and the instance id as {1}, and each SID
                // filter must be paired with the instance filter, three times in all.
                var sql = string.Format(template, 42, 2);
                Assert.Equal(3, Count(sql, "SID = 42 AND INST_ID = 2"));
                // The join must match on both hash value and instance, and the subquery must cut
                // SQL_TEXT to its first 60 characters.
                Assert.Contains("vsql.HASH_VALUE = s.HASH_VALUE AND vsql.INST_ID = s.INST_ID", sql);
                Assert.Contains("SELECT INST_ID, HASH_VALUE, SUBSTR(SQL_TEXT, 1, 60) AS SQL_TEXT", sql);
                Assert.DoesNotContain("{", sql);
            }
        }

        [Fact]
        public void SessionSqlPiecesSelectTheListedHashesInPieceOrder()
        {
            // The hash list is one preformatted string placed inside IN (...), so the caller
            // supplies the commas.
            var sql = string.Format(OracleMetaDataSql.SessionSqlPieces, "3127404583,2581341946");
            var rac = string.Format(OracleMetaDataSql.SessionSqlPiecesRac, "3127404583,2581341946", 2);

            // Ordering by hash and then piece keeps the rows of each statement together and in
            // piece order.
            Assert.Contains("WHERE HASH_VALUE IN (3127404583,2581341946)\nORDER BY HASH_VALUE, PIECE", sql);
            Assert.Contains("WHERE HASH_VALUE IN (3127404583,2581341946) AND INST_ID = 2\nORDER BY HASH_VALUE, PIECE", rac);
        }

        [Fact]
        public void SessionStatisticsFilterBySidAndInstance()
        {
            var sql = string.Format(OracleMetaDataSql.SessionStatistics, 42);
            var rac = string.Format(OracleMetaDataSql.SessionStatisticsRac, 42, 2);

            // Names and stats are joined on STATISTIC#, and the Rac form also ties the stats to
            // the requested instance and the names to the same instance.
            Assert.Contains("WHERE stats.SID = 42 AND names.STATISTIC# = stats.STATISTIC#", sql);
            Assert.Contains("WHERE stats.SID = 42 AND stats.INST_ID = 2 AND names.INST_ID = stats.INST_ID", rac);
            Assert.DoesNotContain("{", sql + rac);
        }

        [Fact]
        public void KillSession()
        {
            // Inside the quotes the session is written as SID, a comma, a space and the serial.
            // The Rac form appends ", @" and the instance id.
            Assert.Equal("ALTER SYSTEM KILL SESSION '42, 1234'", string.Format(OracleMetaDataSql.KillSession, 42, 1234));
            Assert.Equal("ALTER SYSTEM KILL SESSION '42, 1234, @2'", string.Format(OracleMetaDataSql.KillSessionRac, 42, 1234, 2));
        }

        [Fact]
        public void DisconnectSessionAfterItsTransaction()
        {
            Assert.Equal("ALTER SYSTEM DISCONNECT SESSION '42, 1234' POST_TRANSACTION", string.Format(OracleMetaDataSql.DisconnectSession, 42, 1234));
        }

        [Fact]
        public void SetSqlTraceSession()
        {
            // The flag is inserted as text, so "TRUE" ends up unquoted as a PL/SQL boolean literal
            // inside the anonymous block.
            Assert.Equal("BEGIN SYS.DBMS_SYSTEM.SET_SQL_TRACE_IN_SESSION(42, 1234, TRUE); END;", string.Format(OracleMetaDataSql.SetSqlTraceSession, 42, 1234, "TRUE"));
        }
    }
}
