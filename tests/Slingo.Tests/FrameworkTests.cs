using System;
using System.IO;
using com.pellano.slingo;
using TelmeVan.Development.MCM;
using UnityEngine;
using Xunit;

namespace Slingo.Tests
{
    public class FrameworkTests : IDisposable
    {
        public FrameworkTests()
        {
            EngineHost.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "slingo-tests-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("SLINGO_TWEAKS", null);
            Tweaks.Reload();
        }

        [Fact]
        public void MainThreadQueueRunsQueuedWorkOnTheNextFrame()
        {
            MainThreadQueue.Initialize();
            int runs = 0;
            MainThreadQueue.Instance.QueueAction(() => runs++);
            Assert.Equal(0, runs);
            EngineHost.RunFrames(1);
            Assert.Equal(1, runs);
            EngineHost.RunFrames(2);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void TweakOverrideWinsOverTheDefaultAndAnAbsentOneGivesTheDefault()
        {
            string file = Path.Combine(Application.persistentDataPath, "tweaks.txt");
            File.WriteAllText(file, "gameServer=http://127.0.0.1:9/\nshowAd=true\nwwwTimeout=2.5\n");
            Environment.SetEnvironmentVariable("SLINGO_TWEAKS", file);
            Tweaks.Reload();

            Assert.True(Tweaks.HasTweak("gameServer"));
            Assert.Equal("http://127.0.0.1:9/", Tweaks.Get("gameServer", "default"));
            Assert.True(Tweaks.GetBool("showAd", false));
            Assert.Equal(2.5f, Tweaks.GetFloat("wwwTimeout", 10f));
            Assert.False(Tweaks.HasTweak("cdnHost"));
            Assert.Equal("cdn", Tweaks.Get("cdnHost", "cdn"));
            Assert.Equal(10f, Tweaks.GetFloat("absent", 10f));
        }
    }
}
