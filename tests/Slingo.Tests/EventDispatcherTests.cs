/*
 * Checks that the static EventDispatcher hands each triggered event to the listeners registered
 * for its type, in trigger order, and that RemoveListener stops delivery to that callback alone.
 * The dispatcher is shared static state, so the test clears every listener first and last to keep
 * other tests' callbacks out.
 */
using System.Collections.Generic;
using com.pellano.slingo.events;
using Xunit;

namespace Slingo.Tests
{
    public class EventDispatcherTests
    {
        [Fact]
        public void EventsReachTheirListenersUntilRemoved()
        {
            EventDispatcher.RemoveAllListeners();
            var heard = new List<SlingoEventType>();
            Callback onSpin = e => heard.Add(e.GetEventType());
            Callback onReplay = e => heard.Add(e.GetEventType());
            EventDispatcher.AddListener(SlingoEventType.SPIN_BUTTON_CLICK, onSpin);
            EventDispatcher.AddListener(SlingoEventType.REPLAY, onReplay);
            Assert.True(EventDispatcher.HasListener(SlingoEventType.SPIN_BUTTON_CLICK, onSpin));

            EventDispatcher.TriggerEvent(new SpinButtonClickEvent());
            EventDispatcher.TriggerEvent(new ReplayEvent());
            Assert.Equal(new[] { SlingoEventType.SPIN_BUTTON_CLICK, SlingoEventType.REPLAY }, heard);

            EventDispatcher.RemoveListener(SlingoEventType.SPIN_BUTTON_CLICK, onSpin);
            Assert.False(EventDispatcher.HasListener(SlingoEventType.SPIN_BUTTON_CLICK, onSpin));
            EventDispatcher.TriggerEvent(new SpinButtonClickEvent());
            EventDispatcher.TriggerEvent(new ReplayEvent());
            // The second SpinButtonClickEvent finds no listener and adds nothing, so only one more
            // REPLAY follows the first two entries.
            Assert.Equal(new[] { SlingoEventType.SPIN_BUTTON_CLICK, SlingoEventType.REPLAY, SlingoEventType.REPLAY }, heard);
            EventDispatcher.RemoveAllListeners();
        }
    }
}
