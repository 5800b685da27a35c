/*
 * Boots a fresh save while every Error or Exception from EngineHost.Logged is collected, unhooking
 * the handler in finally, then checks the empty list, the create-user screen, the English label
 * and LanguageSet 2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FreshSaveReachesCreateUserScreenWithTableTextAndNothingThrows()
    {
        List<string> errors = new List<string>();
        Action<string, string, LogType> log = (m, s, t) => { if (t == LogType.Exception || t == LogType.Error) errors.Add(m); };
        EngineHost.Logged += log;
        try { TestGame.Boot(); }
        finally { EngineHost.Logged -= log; }

        Assert.Empty(errors);
        Assert.True(TestGame.Active(TestGame.Login + "/CreateUser"));
        Assert.Equal(TestGame.S(2013), TestGame.Label(TestGame.Login + "/CreateUser/Input/Label"));
        Assert.Equal("English", TestGame.Label(TestGame.Login + "/CreateUser/Lan/2/Label"));
        Assert.Equal(2, GameMain.saveData.LanguageSet);
    }
}
