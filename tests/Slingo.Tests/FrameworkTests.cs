/*
 * Checks that work requested before the engine has run a frame takes effect on the next frame.
 * Each test resets EngineHost on setup and disposal and gets its own temp persistentDataPath, so
 * no state carries between tests.
 */
using System;
using System.IO;
using com.pellano.slingo;
using UnityEngine;
using Xunit;

namespace Slingo.Tests
{
    public class FrameworkTests : IDisposable
    {
        public FrameworkTests()
        {
            EngineHost.Reset();
            // The GUID-named temp folder keeps files written under persistentDataPath apart
            // between tests.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "slingo-tests-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            EngineHost.Reset();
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
            // Two more frames leave the count at 1, so the queued action ran once and is not
            // repeated.
            EngineHost.RunFrames(2);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void ADialogRequestedBeforeThePopupManagerStartsOpensOnTheNextFrame()
        {
            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Managers/PopupManager"));
            // as another component's Start that runs before the manager's own
            GameObject dialog = PopupManager.Instance.RequestPushDialog(DialogType.NOT_ONLINE);
            // One frame lets the manager start and open the dialog it was asked for earlier.
            EngineHost.RunFrames(1);
            Assert.True(dialog.activeInHierarchy);
            Assert.Contains(dialog.GetComponentsInChildren<UILabel>(), label => label.text == "No Connection");
        }
    }
}
