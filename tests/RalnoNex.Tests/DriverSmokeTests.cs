using Xunit;
namespace RalnoNex.Tests
{
    public class DriverSmokeTests
    {
        [Theory]
        [InlineData(AppDriver.RP2000)]
        [InlineData(AppDriver.MST)]
        [InlineData(AppDriver.RP2001Gen2)]
        [InlineData(AppDriver.RP2002or2003Gen2)]
        public void Reach(string zero)
        {
            using var host = AppDriver.AtConfigureHart(AppDriver.Table(zero));
            System.IO.File.WriteAllText("/tmp/reach-" + zero.Substring(3,5).Replace(" ","") + zero.Length + ".txt", host.Output);
        }
    }
}
