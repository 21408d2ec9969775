using testapplication;
using Xunit;

namespace Tests.BriveDor
{
    public class GlobalDataBankTests
    {
        [Fact]
        public void WithdrawlReadsADepositOnlyUnderItsType()
        {
            var bank = new GlobalDataBank();
            int runs;
            Assert.False(bank.Withdrawl<int>("QualcommSubSysNumberOfRuns", out runs));   // a missing counter
            bank.Deposit("QualcommSubSysNumberOfRuns", 2);
            bank.Deposit("QualcommSubSysNumberOfRuns", 3);                                // a deposit replaces
            Assert.True(bank.Withdrawl<int>("QualcommSubSysNumberOfRuns", out runs));
            Assert.Equal(3, runs);
            string text;
            Assert.False(bank.TryGetValue<string>("QualcommSubSysNumberOfRuns", out text));
        }
    }
}
