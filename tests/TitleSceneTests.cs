using UnityEngine;
using Xunit;

public class TitleSceneTests {
    [Fact]
    public void TermsConsentLoadsTheGameSceneAndIsRemembered() {
        using (Run run = new Run()) {
            Assert.Contains("titleLbl: \"Terms of Service\"", run.Screen());

            run.Do("tap confirmBtn", "wait 0.03");
            string loading = run.Screen();
            Assert.Contains("processLbl: \"Loading 20%\"", loading);
            Assert.DoesNotContain("MyTermsOfUse", loading);
            run.Do("wait 0.5");
            Assert.StartsWith("scene Game", run.Screen());

            run.Restart();
            Assert.DoesNotContain("MyTermsOfUse", run.Screen());
            run.Do("key escape", "wait 0.5");
            Assert.StartsWith("scene Game", run.Screen());
            Assert.DoesNotContain("Application.Quit", run.log.ToString());
        }
    }

    [Fact]
    public void BeforeConsentEscapeQuitsAndDetailsOpenTheLanguagesPage() {
        using (Run run = new Run(SystemLanguage.German)) {
            Assert.Contains("agreeLbl: \"Zustimmen\"", run.Screen());
            run.Do("tap detailViewBtn", "key escape");
            Assert.Contains("Application.OpenURL http://publisher.example/policy/privacy-deutsch.html", run.log.ToString());
            Assert.Contains("Application.Quit", run.log.ToString());
            Assert.Equal(0, PlayerPrefs.GetInt("confirmKey"));
        }
    }

    [Fact]
    public void LanguageWithoutTextsShowsEnglish() {
        using (Run run = new Run(SystemLanguage.Chinese)) {
            Assert.Contains("agreeLbl: \"Agree\"", run.Screen());
        }
    }
}
