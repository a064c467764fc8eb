using System.Windows.Forms;
using Xunit;
[assembly: CollectionBehavior(DisableTestParallelization = true)]
public class SmokeTests
{
    [Fact]
    public void Abre()
    {
        var f = new CADWebCam.CADWebCamForm(new[] { "0" });
        Assert.Equal("CADWebCam", f.Text);
    }
}
