/*
 * Checks that a tap on the blocker's button runs the click action given to EnableClick, and that
 * DisableClickAction stops it.
 */
using UnityEngine;
using Xunit;

namespace Slingo.Tests
{
    public class InputBlockerTests
    {
        [Fact]
        public void ATapOnTheBlockerRunsItsClickActionUntilTheActionIsRemoved()
        {
            EngineHost.Reset();
            var blocker = new InputBlockerController(false);
            int taps = 0;
            blocker.EnableClick(new EventDelegate(() => taps++));
            // The blocker is made active by hand so that the tap reaches its child UIButton.
            blocker.inputBlocker.SetActive(true);
            GameObject button = blocker.inputBlocker.GetComponentInChildren<UIButton>().gameObject;

            EngineHost.Tap(button);
            Assert.Equal(1, taps);

            blocker.DisableClickAction();
            EngineHost.Tap(button);
            Assert.Equal(1, taps);
            EngineHost.Reset();
        }
    }
}
