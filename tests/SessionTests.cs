using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using TORVORO.OIS;
using Xunit;

namespace TORVORO.OIS.Tests
{
    /// <summary>
    /// The session with the OIS through OisManager.Instance, against the OIS stand-ins.
    /// </summary>
    public class SessionTests
    {
        private static OisManager Ois => OisManager.Instance;

        private static DataTable Rows()
        {
            return (DataTable)typeof(OisManager).GetField("_DtData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ois);
        }

        [Fact]
        public void DownLoadPlanReadsPlanBeamsFractionsAndPhoto()
        {
            TestStore.Create();
            Assert.Equal(0, Ois.OpenPatient());

            Ois.DownLoadPlan();

            Assert.Equal("PLAN-A", Ois._PlanName);
            Assert.Equal(10, Ois._TotalFraction);
            Assert.Equal(4, Ois._CurrentFraction);
            Assert.Equal(new[] { "B1", "B2", "S1", "S2" }, Ois._BeamPlans.Select(b => b.BeamName));
            Assert.Equal(@"90\-180\270", Ois._BeamPlans[0].IsocenterPosition);
            Assert.True(File.Exists(Path.Combine(TestStore.ReceiveDir, "1.2.3.4.100.9.bmp")));
            DataTable rows = Rows();
            Assert.Equal(new[] { "Plan", "Actual", "Tolerance", "Unit", "Plan", "Actual", "Tolerance", "Unit" }, rows.Rows.Cast<DataRow>().Select(r => r["Type"].ToString()));
            Assert.Equal("2", rows.Rows[0]["Dosage"]);
            Assert.Equal("50", rows.Rows[0]["Angle"]);
            Assert.Equal("0.8", rows.Rows[2]["Angle"]);
        }
    }
}
