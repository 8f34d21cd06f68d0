/*
 * Drives the example scene with text commands that start, wait on and stop modifiers on place
 * bot1. It reads bot1's content transform and active modifier list back through the engine thread.
 * The tests check that each modifier changes the content while it runs, and that stopping it
 * returns the position to zero and the scale to one. xUnit builds a new test class instance, and
 * so a new scene, for every test, so state never carries over.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ModifierTests : SceneTest
    {
        private Vector3 Position => Read(() => Scene.ContentParents["bot1"].localPosition);
        private Vector3 Scale => Read(() => Scene.ContentParents["bot1"].localScale);
        /// <summary>
        /// Active modifier ids joined by commas in list order, so an empty string means no modifier
        /// is active.
        /// </summary>
        private string Modifiers => Read(() => string.Join(",", Scene.Place("bot1").activeModifiers.ConvertAll(m => m.Id)));

        [Fact]
        public void BounceMovesTheContentAndIsPutBackWhenStopped()
        {
            Run("mod bounce bot1 -1 0 -50 1", "wait 0.25");
            Assert.InRange(Position.y, -50f, -1f);

            // Starting a bounce again on a place that is already bouncing still leaves a single
            // BOUNCE entry.
            Run("mod bounce bot1 -1 0 -50 1", "wait 0.1");
            Assert.Equal("BOUNCE", Modifiers);

            Run("stop BOUNCE bot1", "wait 0.1");
            Assert.Equal(Vector3.zero, Position);
            Assert.Equal("", Modifiers);
        }

        [Fact]
        public void BounceThatEndedItsLoopsStopsWithWait()
        {
            // A stop with the wait flag also removes a bounce whose loops have already run out,
            // and still puts the content back.
            Run("mod bounce bot1 1 0 -50 0.3", "wait 0.5", "stop BOUNCE bot1 wait", "wait 0.1");

            Assert.Equal(Vector3.zero, Position);
            Assert.Equal("", Modifiers);
        }

        [Fact]
        public void ShakeMovesTheContentAndLeavesTheListWhenStopped()
        {
            Run("mod shake bot1 5 10", "wait 0.33");
            Assert.NotEqual(Vector3.zero, Position);

            Run("stop SHAKE bot1", "wait 0.1");
            Assert.Equal(Vector3.zero, Position);
            Assert.Equal("", Modifiers);
        }

        [Fact]
        public void ScaleStoppedWithWaitEndsItsTweenThenRestoresTheScale()
        {
            Run("mod scale bot1 2 2 1", "wait 0.5");
            Assert.InRange(Scale.x, 1.2f, 1.8f);

            // With the wait flag, SCALE is still listed 0.3 s after the stop, so the stop lets the
            // running tween finish first; 0.4 s later the scale is back to one.
            Run("stop SCALE bot1 wait", "wait 0.3");
            Assert.Equal("SCALE", Modifiers);

            Run("wait 0.4");
            Assert.Equal(Vector3.one, Scale);
            Assert.Equal("", Modifiers);
        }

        [Fact]
        public void StopAllRemovesEveryModifierAndRestoresTheContent()
        {
            Run("mod bounce bot1 3 0 -50 1", "mod scale bot1 2 2 1", "mod shake bot1 1 5", "wait 0.3", "stopall bot1", "wait 0.1");

            Assert.Equal("", Modifiers);
            Assert.Equal(Vector3.zero, Position);
            Assert.Equal(Vector3.one, Scale);
        }

        [Fact]
        public void DebugKeysBounceBot1OnlyWithAKeyboard()
        {
            Run("wait 0.1");
            // No keyboard exists in the test run, so nothing bounces until the key commands supply
            // home and end.
            Assert.Null(UnityEngine.InputSystem.Keyboard.current);
            Assert.Equal("", Modifiers);

            Run("key home", "wait 0.5");
            Assert.Equal("BOUNCE", Modifiers);
            Assert.NotEqual(Vector3.zero, Position);

            Run("key end", "wait 0.1");
            Assert.Equal("", Modifiers);
            Assert.Equal(Vector3.zero, Position);
        }
    }
}
