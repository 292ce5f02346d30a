/*
 * Prints each Oracle session SQL template from OracleMetaDataSql, filled in with the five
 * command-line values. Main first checks the argument count. It then passes each template through
 * string.Format with the values its placeholders expect and hands the name and the result to
 * Print. Print writes a header line, the SQL and a blank line.
 */
using System;
using Devart.DbForge.SessionManager.Oracle;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly five values are required, and extra values are rejected as well. With fewer,
            // the indexing of args below would throw. The usage line goes to standard error, and
            // exit code 1 signals the failure.
            if (args.Length != 5)
            {
                Console.Error.WriteLine("usage: SID SERIAL# INST_ID HASH_VALUES TRUE|FALSE");
                return 1;
            }

            // The values stay strings and string.Format inserts them as written. For example,
            // HASH_VALUES "3127404583,2581341946" becomes the list inside an IN clause, and TRUE
            // or FALSE becomes the trace flag.
            string sid = args[0], serial = args[1], instId = args[2], hashValues = args[3], sqlTrace = args[4];

            // These four templates are printed as stored, without string.Format.
            Print(nameof(OracleMetaDataSql.Sessions), OracleMetaDataSql.Sessions);
            Print(nameof(OracleMetaDataSql.SessionsRac), OracleMetaDataSql.SessionsRac);
            Print(nameof(OracleMetaDataSql.SessionsFull), OracleMetaDataSql.SessionsFull);
            Print(nameof(OracleMetaDataSql.SessionsRacFull), OracleMetaDataSql.SessionsRacFull);
            // Argument order matters: {0} is the SID and, in the Rac variants, {1} is the instance
            // id. For example, sid 42 and instId 2 give "SID = 42 AND INST_ID = 2".
            Print(nameof(OracleMetaDataSql.SessionSqlStatements11), string.Format(OracleMetaDataSql.SessionSqlStatements11, sid));
            Print(nameof(OracleMetaDataSql.SessionSqlStatementsRac11), string.Format(OracleMetaDataSql.SessionSqlStatementsRac11, sid, instId));
            Print(nameof(OracleMetaDataSql.SessionSqlStatements10), string.Format(OracleMetaDataSql.SessionSqlStatements10, sid));
            Print(nameof(OracleMetaDataSql.SessionSqlStatementsRac10), string.Format(OracleMetaDataSql.SessionSqlStatementsRac10, sid, instId));
            Print(nameof(OracleMetaDataSql.SessionSqlStatements), string.Format(OracleMetaDataSql.SessionSqlStatements, sid));
            Print(nameof(OracleMetaDataSql.SessionSqlStatementsRac), string.Format(OracleMetaDataSql.SessionSqlStatementsRac, sid, instId));
            Print(nameof(OracleMetaDataSql.SessionSqlPieces), string.Format(OracleMetaDataSql.SessionSqlPieces, hashValues));
            Print(nameof(OracleMetaDataSql.SessionSqlPiecesRac), string.Format(OracleMetaDataSql.SessionSqlPiecesRac, hashValues, instId));
            Print(nameof(OracleMetaDataSql.SessionStatistics), string.Format(OracleMetaDataSql.SessionStatistics, sid));
            Print(nameof(OracleMetaDataSql.SessionStatisticsRac), string.Format(OracleMetaDataSql.SessionStatisticsRac, sid, instId));
            // Kill and disconnect take the SID and then the serial number. The Rac kill adds the
            // instance id as a third value, giving for example '42, 1234, @2'.
            Print(nameof(OracleMetaDataSql.KillSession), string.Format(OracleMetaDataSql.KillSession, sid, serial));
            Print(nameof(OracleMetaDataSql.KillSessionRac), string.Format(OracleMetaDataSql.KillSessionRac, sid, serial, instId));
            Print(nameof(OracleMetaDataSql.DisconnectSession), string.Format(OracleMetaDataSql.DisconnectSession, sid, serial));
            // The fifth command-line value fills the third placeholder, after SID and serial.
            Print(nameof(OracleMetaDataSql.SetSqlTraceSession), string.Format(OracleMetaDataSql.SetSqlTraceSession, sid, serial, sqlTrace));
            return 0;
        }

        private static void Print(string name, string sql)
        {
            // The "--" prefix makes the header line an SQL comment.
            Console.WriteLine("-- " + name);
            Console.WriteLine(sql);
            Console.WriteLine();
        }
    }
}
