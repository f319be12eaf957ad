using System.Windows.Forms;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void Works()
    {
        Assert.Equal("b", Str.getInnerString("a<b>", "<", ">", 0));
        var f = new Utils.Dialog.AskText();
        f.Value = "x";
        Assert.Equal("x", f.Value);
    }
}
