using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FreshSaveReachesCreateUserScreenWithTableText()
    {
        TestGame.Boot();

        Assert.True(TestGame.Active(TestGame.Login + "/CreateUser"));
        Assert.Equal(DataTableManager.GetTableString(2013), TestGame.Label(TestGame.Login + "/CreateUser/Input/Label"));
        Assert.Equal("English", TestGame.Label(TestGame.Login + "/CreateUser/Lan/2/Label"));
        Assert.Equal(2, GameMain.saveData.LanguageSet);
    }
}
