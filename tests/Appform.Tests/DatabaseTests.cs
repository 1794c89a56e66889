/*
 * Runs DBHelper's ExeDataSet, ExeScalar and ExeNonquery against the database inside Web.Run, with
 * one test for each kind of T-SQL batch the pages send: multi-statement batches, parameters,
 * inserts followed by SCOPE_IDENTITY, dynamic exec, PIVOT, a schema function and failing
 * statements. Tests that write rows key them by a fresh random staff code or by the identity just
 * returned, so they can run again on the same database without meeting earlier rows.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Appform.Tests
{
    /// <summary>
    /// Issue B: the program's data access (DBHelper) against the database, one test for each shape of T-SQL the
    /// program sends.
    /// </summary>
    public class DatabaseTests
    {
        [Fact]
        public void A_batch_gives_a_table_per_result_set_and_skips_assignments()
        {
            Web.Run(() =>
            {
                // The declare and the select that assigns @n return no result set, so only the two
                // plain selects become tables. 11 is the number of leave types, the same count the
                // leave form offers as options.
                DataSet ds = DBHelper.Instance.ExeDataSet("declare @n int select @n=count(*) from appform_leavetypes select @n as n select cnname from appform_leavetypes where id=1");
                Assert.Equal(2, ds.Tables.Count);
                Assert.Equal(11, ds.Tables[0].Rows[0]["n"]);
                Assert.Equal("年休假", ds.Tables[1].Rows[0]["cnname"]);
                // When a query finds no row, ExeScalar returns null rather than DBNull.Value,
                // which Assert.Null would reject.
                Assert.Null(DBHelper.Instance.ExeScalar("select uid from users_users where 1=0"));
            });
        }

        [Fact]
        public void Parameters_and_names_compare_without_case()
        {
            Web.Run(() =>
            {
                // Both the table name and the value differ in case from the stored ones, so the
                // match depends on a case-insensitive collation. The uid comes back as an object,
                // so it is converted before the comparison.
                object uid = DBHelper.Instance.ExeScalar("select uid from Users_Users where UserName=@u", new SqlParameter[] { new SqlParameter("@u", "ADMIN") });
                Assert.Equal(1, Convert.ToInt32(uid));
            });
        }

        [Fact]
        public void Insert_then_scope_identity_and_a_date_in_the_sites_text()
        {
            Web.Run(() =>
            {
                // Concatenating a DateTime calls ToString() in the current culture. The row stores
                // 08:30 on 4 March 2031 only if the database reads that culture's text back as the
                // same date.
                DateTime from = new DateTime(2031, 3, 4, 8, 30, 0);
                // As the batch pages write it: DateTime.ToString() in the site's culture, then SCOPE_IDENTITY().
                object id = DBHelper.Instance.ExeScalar("insert into appform_temp_leave(username,staffcode,begintime,endtime,totalhour,guid) values('x','S1','"
                    + from + "','" + from.AddHours(2) + "',20,'g1') SELECT SCOPE_IDENTITY()");
                // SCOPE_IDENTITY() returns a numeric value, so it is converted to int before it is
                // put into the query text.
                DataRow row = Data.Row("select * from appform_temp_leave where id=" + Convert.ToInt32(id));
                Assert.Equal(from, row["begintime"]);
                // The lower bound is the culture's short-date text and the upper bound is ISO
                // text. The row is found only when both parse to the intended day.
                Assert.NotNull(Data.Row("select id from appform_temp_leave where id=" + Convert.ToInt32(id) + " and begintime>='" + from.ToShortDateString() + "' and begintime<'2031-03-05'"));
            });
        }

        [Fact]
        public void Declare_and_exec_of_built_sql()
        {
            Web.Run(() =>
            {
                // The batch builds "select cnname ... where id in (2,3)" in @sql and runs it with
                // exec, so the only result table is the one from the dynamic statement.
                DataSet ds = DBHelper.Instance.ExeDataSet("declare @sql nvarchar(3000) set @sql='select cnname from appform_leavetypes where id in (' set @sql=@sql+'2,3)' exec (@sql)");
                Assert.Equal(2, ds.Tables[0].Rows.Count);
            });
        }

        [Fact]
        public void Pivot_sums_by_the_values_of_a_column()
        {
            Web.Run(() =>
            {
                // A random eight-character staff code keeps these three rows apart from anything
                // already in the table.
                string sc = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
                foreach (string type in new string[] { "平常加班", "平常加班", "周末加班" })
                {
                    DBHelper.Instance.ExeNonquery("insert into appform_overtimelists(staffcode,username,fromdate,todate,totalhour,overtimetype,paytype,process,auditstatus) values('"
                        + sc + "','p','2031-1-2 18:00','2031-1-2 20:00',120,'" + type + "','调休',1,1)");
                }
                // The two 120-minute rows of the first type sum to 240 and the single row of the
                // second type gives 120. The third type has no rows, so its pivot column holds
                // DBNull.
                DataRow row = Data.Row("select * from (select staffcode,overtimetype,totalhour from appform_overtimelists where staffcode='" + sc
                    + "') t pivot (sum(totalhour) for overtimetype in (平常加班, 周末加班, 节假日加班)) p");
                Assert.Equal(240, row["平常加班"]);
                Assert.Equal(120, row["周末加班"]);
                Assert.Equal(DBNull.Value, row["节假日加班"]);
            });
        }

        [Fact]
        public void Schema_function_sums_leave_minutes_by_type()
        {
            Web.Run(() =>
            {
                string sc = "F" + Guid.NewGuid().ToString("N").Substring(0, 8);
                // A single 480-minute row, marked with app_sickleave=1 and apptext '2'. For 2031
                // the function then returns 480 for type 2 and 0 for type 1.
                DBHelper.Instance.ExeNonquery("insert into appform_leavelists(fromdate,todate,totalhour,username,staffcode,app_sickleave,apptext,process,auditstatus) values('2031-5-6 8:00','2031-5-6 17:00',480,'fn','" + sc + "',1,'2',1,1)");
                Assert.Equal(480, DBHelper.Instance.ExeScalar("select dbo.GetLeaveHoursByTypeId('fn','" + sc + "',2,2031)"));
                Assert.Equal(0, DBHelper.Instance.ExeScalar("select dbo.GetLeaveHoursByTypeId('fn','" + sc + "',1,2031)"));
            });
        }

        [Fact]
        public void A_bad_statement_raises_SqlException_with_its_message()
        {
            Web.Run(() =>
            {
                // The exception's message must name the missing table.
                SqlException e = Assert.Throws<SqlException>(() => DBHelper.Instance.ExeNonquery("update no_such_table set x=1"));
                Assert.Contains("no_such_table", e.Message);

                // A mistyped column is no text: SQL Server's error 207, quoted or not, in the select list or the filter.
                foreach (string sql in new[] { "select nosuchcol from users_users", "select \"nosuchcol\" from users_users", "select uid from users_users where nosuchcol='x'" })
                {
                    e = Assert.Throws<SqlException>(() => DBHelper.Instance.ExeDataSet(sql));
                    // All three statements, whether the column is quoted or not and whether it is
                    // in the select list or the filter, must fail with the same error number and
                    // the same first error text.
                    Assert.Equal(207, e.Number);
                    Assert.Equal("Invalid column name 'nosuchcol'.", e.Errors[0].Message);
                }
            });
        }
    }
}
