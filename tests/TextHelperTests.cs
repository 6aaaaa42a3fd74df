/*
 * Xunit tests pin the behaviour of the static GlobalFunctions text, token, SQL-building and
 * type-lookup helpers, each asserting exact output strings so spacing changes in the helpers show
 * up here.
 */
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    public class TextHelperTests
    {
        [Fact]
        public void SqlPramsTrimTrimsAndDoublesQuotes()
        {
            // Expected value shows both steps: outer spaces removed and the single quote doubled.
            Assert.Equal("O''Brien", GlobalFunctions.SqlPramsTrim("  O'Brien "));
        }

        [Theory]
        [InlineData("12", true)]
        [InlineData("-3.5", true)]
        [InlineData("1.2.3", false)]
        [InlineData("1-2-3", false)]
        [InlineData("12a", false)]
        public void IsNumberAcceptsOnlyOneNumber(string text, bool expected)
        {
            Assert.Equal(expected, GlobalFunctions.IsNumber(text));
        }

        [Fact]
        public void GetTokenByRefTakesTheHeadAndLeavesTheRest()
        {
            string s = "a|bc|d";
            // The ref overload returns the text before the first separator and shortens s to what
            // follows it.
            Assert.Equal("a", GlobalFunctions.f_GetToken(ref s, "|"));
            Assert.Equal("bc|d", s);
            string last = "d";
            Assert.Equal("d", GlobalFunctions.f_GetToken(ref last, "|"));
            // With no separator left, the whole string is returned and the variable becomes empty.
            Assert.Equal("", last);
        }

        [Fact]
        public void GetTokenWithRestReturnsHeadAndRest()
        {
            string rest = null;
            // The separator may be several characters; the input string is untouched and the
            // remainder goes to rest.
            Assert.Equal("xm", GlobalFunctions.f_GetToken("xm||sm", "||", ref rest));
            Assert.Equal("sm", rest);
            Assert.Equal("sm", GlobalFunctions.f_GetToken("sm", "|", ref rest));
            Assert.Equal("", rest);
        }

        [Theory]
        [InlineData("select * from t", "a=1", "select * from t where (a=1)")]
        [InlineData("select * from t", "", "select * from t")]
        [InlineData("select * from t where b=2", "a=1", "select * from t  where (a=1) and ( b=2)")]
        [InlineData("select a,count(*) from t where b=2 group by a having count(*)>1 order by a",
            "a>0", "select a,count(*) from t  where (a>0) and ( b=2 ) group by  a having count(*)>1  order by  a")]
        public void InsertSqlConditionPutsTheConditionInTheWhereClause(string sql, string condition, string expected)
        {
            // Expected strings keep the helper's exact spacing: the new condition comes first in
            // parentheses, an existing where part is ANDed after it, and group by, having and
            // order by stay at the end.
            Assert.Equal(expected, GlobalFunctions.InsertSqlCondition(sql, condition));
        }

        [Fact]
        public void GetTypeFindsTypesInLoadedAssemblies()
        {
            Assert.Equal(typeof(uDataSet), GlobalFunctions.GetType("Frame.Global.uDataSet"));
            Assert.Equal(typeof(string), GlobalFunctions.GetType("System.String"));
            // An unmatched name gives null rather than throwing.
            Assert.Null(GlobalFunctions.GetType("Frame.Global.NoSuchType"));
        }
    }
}
