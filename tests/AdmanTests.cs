/*
 * Checks the Adman audio-ad flow against a local HTTP server. Each test reaches that server
 * through AdServerRun, which points the process-wide http_proxy variable at it; the WWW class
 * reads that variable as each request starts. Scene tests start the Adman scene, advance time with
 * Engine.Run or Engine.Frame, and click controls, then check log lines, scene objects and the
 * tracking hits the server recorded. Parser tests either give VAST XML straight to
 * DalrarelSource.ParseXml or serve a Mailru JSON answer and pull it through Ask, which runs frames
 * until the source's success or fail event fires. http_proxy, AdmanScene.AppId and the current
 * culture are shared state, and each test that changes one of them puts it back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Adman;
using AdServer;
using GamePlayer;
using UnityEngine;
using UnityHost;
using Xunit;

namespace GameTests
{
    public class AdmanTests
    {
        const string MailruPath = "ad.mail.ru/adi/172";
        const string VastPath = "x.audioads.example/web/1.xml";

        [Fact]
        public void TheAdPlaysWithItsControlsToTheEndAndItsHitsReachTheServer()
        {
            using (AdServerRun run = new AdServerRun(null))
            {
                Session.Start("Adman");
                Engine.Run(0.5f);

                Assert.Contains("Adman: ReadyForPlayback", Engine.Log);
                Assert.Contains("Adman: PlaybackStarted", Engine.Log);
                foreach (string item in new[] { "AdmanBannerImage", "AdmanBannerAction", "AdmanBannerRewind", "AdmanBannerTimer" })
                {
                    Assert.NotNull(Engine.Find(item));
                }
                Assert.NotNull(Engine.Find("AdmanBannerClose", true));
                AudioSource sound = Engine.Find("AdmanAudioSource").GetComponent<AudioSource>();
                Texture2D dimming = Engine.Find("AdmanBackgroundTexture").GetComponent<UnityEngine.UI.Image>().sprite.texture;

                Play.Click("AdmanBannerAction");
                float paused = sound.time;
                Engine.Run(1f);
                // A second of running after the pause must leave the play position exactly where
                // it was. The next click on the same button resumes playback.
                Assert.Equal(paused, sound.time);
                Play.Click("AdmanBannerAction");
                Assert.True(sound.isPlaying);
                Play.Click("AdmanBannerRewind");
                Assert.True(sound.time < 0.1f);

                RectTransform banner = Engine.Find("AdmanBannerImage").GetComponent<RectTransform>();
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                Engine.Frame();
                Assert.True(banner.anchoredPosition.x < 0f);

                Engine.Run(5f);
                Assert.Contains("Adman: PlaybackCompleted", Engine.Log);
                Assert.Null(Engine.Find("AdmanBannerCanvas"));
                // Checked with == rather than Assert.Null: a destroyed Unity Object still exists
                // as a C# reference, and only its overloaded equality reports it as null.
                Assert.True(dimming == null);
                // Each name must appear as a tracked path in the server's request log, counting
                // both the events from playing through and those from the clicks above.
                foreach (string hit in new[] { "impression", "firstQuartile", "midpoint", "thirdQuartile", "pause", "resume", "rewind", "completed" })
                {
                    Assert.True(run.Hit(hit), hit);
                }
                Play.NoErrors();
            }
        }

        [Fact]
        public void AnEmptyVastAnswerFallsBackToTheMailruAdWhichCanBeClosed()
        {
            using (AdServerRun run = new AdServerRun(null))
            {
                // AppId is static, so it is reset in finally even if Start throws; otherwise 2
                // would carry into every later test. Resetting it right after Start means the
                // scene must read it while starting.
                AdmanScene.AppId = 2;
                try
                {
                    Session.Start("Adman");
                }
                finally
                {
                    AdmanScene.AppId = 1;
                }
                Engine.Run(1.2f);

                // The log line shows that the VAST source gave no ad for this app id, and the
                // mailru quartile hit shows that the mailru ad played instead.
                Assert.Contains("Adman: no ad from DalrarelSource", Engine.Log);
                Assert.True(run.Hit("mailru-firstQuartile"));
                // Find with true returns the close button while it is inactive. The button starts
                // hidden, and after 1.6 more seconds (2.8 in all) clicking it closes the banner.
                Assert.False(Engine.Find("AdmanBannerClose", true).activeSelf);
                Engine.Run(1.6f);
                Play.Click("AdmanBannerClose");
                Engine.Run(1f);
                Assert.Null(Engine.Find("AdmanBannerCanvas"));
                Assert.Single(Engine.Errors);
            }
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData("<VAST", "{")]
        [InlineData("<VAST version=\"2.0\"></VAST>", "{\"sections\":{\"preroll\":[]}}")]
        public void NoAdOrABrokenOneEndsTheSceneInErrorWithoutAThrow(string vast, string mailru)
        {
            // With null, the root is empty and every request finds nothing. The other rows serve a
            // cut-off VAST document and JSON object, then a well-formed VAST and a sections list
            // that hold no ad. Each case must end with the "Adman: Error" log line, no banner and
            // no logged error.
            using (new AdServerRun(vast == null ? new string[0] : new[] { VastPath, vast, MailruPath, mailru }))
            {
                Session.Start("Adman");
                Engine.Run(0.2f);

                Assert.Contains("Adman: Error", Engine.Log);
                Assert.Null(Engine.Find("AdmanBannerCanvas"));
                Play.NoErrors();
            }
        }

        [Fact]
        public void TheMailruSourceFailsWhenNothingListens()
        {
            using (AdServerRun run = new AdServerRun(new string[0]))
            {
                // Stopping the server first leaves the proxy port with no listener, so the request
                // itself fails. The source must report this through OnFail with the prefix checked
                // below.
                run.Server.Stop();
                string failure;
                Assert.Null(Ask(new MailruSource(Host()), out failure));
                Assert.StartsWith("Failed to open url: ", failure);
            }
        }

        // The served answer: CDATA and plain links, the duration's seconds, the skip setting.
        [Fact]
        public void VastReadsTheServedAd()
        {
            AdmanData ad = new DalrarelSource(null).ParseXml(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "www", VastPath)));

            Assert.Equal("http://x.audioads.example/media/ad.wav", ad.sound.src);
            Assert.Equal(4f, ad.sound.duration);
            Assert.Equal("http://xs.audioads.example/track/impression", ad.stat.Events["impression"].TrackingUrls[0]);
            Assert.Equal("http://xs.audioads.example/track/completed", ad.stat.Events["completed"].TrackingUrls[0]);
            Assert.Equal("Visit the stand-in advertiser", ad.adText);
            Assert.Equal("standin-creative-1", ad.bannerId);
            Assert.True(ad.settings.allowSkip);
            Assert.Equal(2.0, ad.settings.skipTime);
        }

        [Fact]
        public void VastTakesTheLargestCompanionWithItsLinks()
        {
            AdmanData ad = Vast("<Companion width=\"320\" height=\"50\"><StaticResource>http://x/s.png</StaticResource></Companion>"
                + "<Companion width=\"300\" height=\"250\"><StaticResource><![CDATA[http://x/m.png]]></StaticResource>"
                + "<CompanionClickThrough>http://land</CompanionClickThrough><CompanionClickTracking>http://t/click</CompanionClickTracking></Companion>"
                + "<Companion width=\"250\" height=\"300\"><StaticResource>http://x/t.png</StaticResource></Companion>", "");

            // By area the companions are 16000, 75000 and 75000. The expected 300x250 pick means
            // the tie goes to the earlier one. Width alone would pick 320x50, and height alone
            // would pick 250x300.
            Assert.Equal("http://x/m.png 300x250", ad.banner.src + " " + ad.banner.width + "x" + ad.banner.height);
            Assert.Equal("http://land", ad.urlToNavigateOnClick);
            Assert.True(ad.stat.Events["click"].HasLink("http://t/click"));
        }

        [Fact]
        public void VastReadsEveryExtensionAndASkipTimeWithColonsAsDotsOnlyWhereSkipTimeAllowsIt()
        {
            AdmanData ad = Vast("", "<Extension type=\"skipTime\">1:30</Extension><Extension type=\"linkTxt\">Go</Extension>");
            Assert.True(ad.settings.allowSkip);
            // Colons become dots before the number is read, so 1:30 gives 1.3 seconds, not 90.
            Assert.Equal(1.3, ad.settings.skipTime);
            Assert.Equal("Go", ad.adText);

            // An extension typed skipTime2 is not taken as skipTime, so skipping stays off and the
            // nullable skipTime stays null.
            ad = Vast("", "<Extension type=\"skipTime2\">1:30</Extension>");
            Assert.False(ad.settings.allowSkip);
            Assert.Null(ad.settings.skipTime);
        }

        [Fact]
        public void VastDurationCountsHoursAndMinutesWhateverTheLocale()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Duration>01:02:03.5</Duration>");
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so reading 03.5 by the current culture would go
            // wrong. The expected value is 1 x 3600 + 2 x 60 + 3.5 = 3723.5. The culture belongs
            // to the thread, so it is restored in finally.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(3723.5f, VastXml.GetDuration(doc.DocumentElement));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("preroll,postroll,midroll", "preroll")]
        [InlineData("midroll,postroll", "postroll")]
        [InlineData("midroll", "midroll")]
        public void MailruTakesTheFirstAdOfPrerollThenPostrollThenMidroll(string rolls, string used)
        {
            string sections = "", settings = "";
            // Each roll gets two ads, the first named after the roll, plus its own start link.
            // Every fragment starts with a comma, which Substring(1) drops. For midroll,postroll
            // the JSON lists midroll first, yet postroll must win, so key order in the answer does
            // not decide the pick.
            foreach (string roll in rolls.Split(','))
            {
                sections += ",\"" + roll + "\":[{\"src\":\"http://x/" + roll + ".wav\"},{\"src\":\"http://x/second.wav\"}]";
                settings += ",\"" + roll + "\":{\"statistics\":[{\"type\":\"start\",\"url\":\"http://t/" + roll + "\"}]}";
            }
            AdmanData ad = AskMailru("{\"sections\":{" + sections.Substring(1) + "},\"settings\":{" + settings.Substring(1) + "}}");

            Assert.Equal("http://x/" + used + ".wav", ad.sound.src);
            Assert.Equal("http://t/" + used, ad.stat.Events["start"].TrackingUrls[0]);
        }

        /// <summary>
        /// Numbers come both as JSON numbers and as strings (duration "7", width "320", pvalue
        /// "50"). The first companion, 900x900, is the largest, yet the expected pick is 300x250.
        /// </summary>
        const string MailruAd = "{\"sections\":{\"preroll\":[{\"src\":\"http://x/a.wav\",\"duration\":\"7\",\"allowSkip\":\"true\",\"skipTime\":3,"
            + "\"companionAds\":[{\"width\":900,\"height\":900,\"staticResource\":\"http://x/0.png\"},"
            + "{\"width\":\"320\",\"height\":\"50\",\"staticResource\":\"http://x/s.png\"},{\"width\":300,\"height\":250,\"staticResource\":\"http://x/m.png\"},"
            + "{\"width\":250,\"height\":300,\"staticResource\":\"http://x/t.png\"}]}]},\"settings\":{\"preroll\":{\"statistics\":["
            + "{\"type\":\"playheadReachedValue\",\"pvalue\":25,\"url\":\"http://t/q1\"},{\"type\":\"playheadReachedValue\",\"pvalue\":\"50\",\"url\":\"http://t/q2\"},"
            + "{\"type\":\"playheadReachedValue\",\"pvalue\":75,\"url\":\"http://t/q3\"},{\"type\":\"start\",\"url\":\"http://t/s\"}]}}}";

        [Fact]
        public void MailruNamesPlayheadValuesAsQuartiles()
        {
            AdmanData ad = AskMailru(MailruAd);

            // The pvalues 25, 50 and 75 become the three quartile names, including the string
            // "50". The keys keep the order of the statistics list.
            Assert.Equal(new[] { "firstQuartile", "secondQuartile", "thirdQuartile", "start" }, ad.stat.Events.Keys);
            Assert.Equal("http://t/q2", ad.stat.Events["secondQuartile"].TrackingUrls[0]);
        }

        [Fact]
        public void MailruTakesTheLargestCompanionAfterTheFirstAndReadsNumbersFromText()
        {
            AdmanData ad = AskMailru(MailruAd);

            Assert.Equal("http://x/m.png 300x250", ad.banner.src + " " + ad.banner.width + "x" + ad.banner.height);
            Assert.Equal(7f, ad.sound.duration);
            Assert.True(ad.settings.allowSkip);
            Assert.Equal(3.0, ad.settings.skipTime);
        }

        [Fact]
        public void AppendGathersEachEventsLinksOnceAndSkipsNamelessOnes()
        {
            AdmanStatData stat = new AdmanStatData();
            stat.Append("start", "http://t/a");
            stat.Append("start", "http://t/b");
            stat.Append("start", "http://t/a");
            stat.Append(null, "http://t/c");

            // The repeated link is kept once, the nameless event adds nothing, and the last check
            // shows that HasLink compares case-sensitively.
            Assert.Equal(new[] { "start" }, stat.Events.Keys);
            Assert.Equal(new[] { "http://t/a", "http://t/b" }, stat.Events["start"].TrackingUrls);
            Assert.False(stat.Events["start"].HasLink("http://T/b"));
        }

        static AdmanData Vast(string companions, string extensions)
        {
            return new DalrarelSource(null).ParseXml("<VAST><Ad><InLine><Creatives><Creative><Linear><Duration>0:0:4</Duration>"
                + "<TrackingEvents/><MediaFiles/></Linear><CompanionAds>" + companions + "</CompanionAds></Creative></Creatives>"
                + "<Extensions>" + extensions + "</Extensions></InLine></Ad></VAST>");
        }

        static AdmanData AskMailru(string answer)
        {
            using (new AdServerRun(new[] { MailruPath, answer }))
            {
                string failure;
                AdmanData ad = Ask(new MailruSource(Host()), out failure);
                Assert.Null(failure);
                return ad;
            }
        }

        static MonoBehaviour Host()
        {
            Engine.Reset();
            return new GameObject("Host").AddComponent<Host>();
        }

        // Asks a source for appId 1's ad and runs frames until it answers.
        static AdmanData Ask(AdmanSource source, out string failure)
        {
            AdmanData answer = null;
            string failed = null;
            bool done = false;
            source.OnSuccess += delegate(AdmanData ad) { answer = ad; done = true; };
            source.OnFail += delegate(string message) { failed = message; done = true; };
            source.Request(new AdmanId(1), new UserId("id", null, null), null);
            // Ten frames bound the wait. When a coroutine yields a WWW, that class blocks for the
            // answer and resumes on the next frame. Assert.True(done) fails the test if neither
            // event fired.
            for (int i = 0; i < 10 && !done; i++)
            {
                Engine.Frame();
            }
            Assert.True(done);
            failure = failed;
            return answer;
        }
    }

    class Host : MonoBehaviour
    {
    }

    // A stand-in server for one test with http_proxy pointed at it: files null serves the project's
    // answers, else a temporary root with the given path/answer pairs.
    sealed class AdServerRun : IDisposable
    {
        public readonly StandInServer Server;
        /// <summary>
        /// Captured by the field initializer before the constructor changes the variable, so
        /// Dispose restores the earlier value, even when it was null.
        /// </summary>
        readonly string proxy = Environment.GetEnvironmentVariable("http_proxy");
        readonly string root;

        public AdServerRun(string[] files)
        {
            if (files != null)
            {
                root = Directory.CreateTempSubdirectory("adman").FullName;
                for (int i = 0; i < files.Length; i += 2)
                {
                    string path = Path.Combine(root, files[i]);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, files[i + 1]);
                }
            }
            Server = StandInServer.Start(root);
            // WWW reads this variable at each request and keys its HttpClient cache by it, so
            // later requests go through this server's port.
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Server.Port);
        }

        public bool Hit(string name)
        {
            // The space after the name marks the end of the path, so Hit("pause") does not match
            // /track/pauseX. This assumes each log line has the path followed by a space.
            return Array.Exists(Server.Log(), line => line.Contains("/track/" + name + " "));
        }

        public void Dispose()
        {
            Server.Stop();
            Environment.SetEnvironmentVariable("http_proxy", proxy);
            if (root != null)
            {
                Directory.Delete(root, true);
            }
        }
    }
}
