/*
 * Checks the terms page shown before the game scene: consent starts loading, is remembered, escape
 * before consent quits, the details button opens a page chosen by language, and a language with no
 * texts falls back to English.
 */
using Xunit;

public class TitleSceneTests {
    [Fact]
    public void TermsConsentLoadsTheGameSceneAndIsRemembered() {
        using (Run run = new Run()) {
            var screens = run.Play("screen", "tap confirmBtn", "wait 0.03", "screen", "wait 0.5", "screen");
            Assert.Contains("titleLbl: \"Terms of Service\"", screens[0]);
            Assert.Contains("processLbl: \"Loading 20%\"", screens[1]);
            Assert.DoesNotContain("MyTermsOfUse", screens[1]);
            Assert.StartsWith("scene Game", screens[2]);

            // Consent was remembered, so the terms page is gone, and escape in the game scene does
            // not quit.
            screens = run.Play("screen", "key escape", "wait 0.5", "screen");
            Assert.DoesNotContain("MyTermsOfUse", screens[0]);
            Assert.StartsWith("scene Game", screens[1]);
            Assert.DoesNotContain("Application.Quit", run.log);
        }
    }

    [Fact]
    public void BeforeConsentEscapeQuitsAndDetailsOpenTheLanguagesPage() {
        using (Run run = new Run("German")) {
            var screens = run.Play("screen", "tap detailViewBtn", "key escape", "screen");
            Assert.Contains("agreeLbl: \"Zustimmen\"", screens[0]);
            Assert.Contains("Application.OpenURL http://publisher.example/policy/privacy-deutsch.html", run.log);
            Assert.Contains("Application.Quit", run.log);
            // Escape quit before the second "screen" ran, so only one screen came back.
            Assert.Single(screens);
            // Quitting without consent leaves the terms page in place for the next start.
            Assert.Contains("MyTermsOfUse", run.Play("screen")[0]);
        }
    }

    [Fact]
    public void LanguageWithoutTextsShowsEnglish() {
        using (Run run = new Run("Chinese")) {
            Assert.Contains("agreeLbl: \"Agree\"", run.Play("screen")[0]);
        }
    }
}
