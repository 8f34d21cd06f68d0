/*
 * Exercises background places in the example scene: replace and remove, delayed changes, place
 * lookup, fade transitions and video playback. Results are read as each content child's name and
 * transition effect factor. Calls that bypass the text commands go through Engine, so they run on
 * the same thread as the reads.
 */
using Background;
using Cysharp.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class PlaceTests : SceneTest
    {
        [Fact]
        public void ReplaceFadesInTheNewBackgroundAndDestroysTheOldOneASecondLater()
        {
            Run("bg sea REPLACE main", "wait 0.5");
            // Half a second into the fade, the old cover is still fully shown and sea's factor
            // reads somewhere from 0.3 to 0.6.
            Assert.Matches(@"^SpriteHandler\(Clone\)=1 Sprite sea=0\.[3-6]\d*$", Children("main"));

            Run("wait 0.6");
            // At 1.1 s the fade has finished but the old handler stays a child at factor 0; it is
            // gone only at 2.1 s.
            Assert.Equal("SpriteHandler(Clone)=0 Sprite sea=1", Children("main"));
            Assert.Equal("sea", Read(() => Scene.Place("main").GetBGObjectName()));

            Run("wait 1");
            Assert.Equal("Sprite sea=1", Children("main"));
        }

        [Fact]
        public void UnknownOrEmptyIdChangesNothing()
        {
            // Neither an unknown id nor an empty one adds a child, so the cover stays and no
            // background name is set.
            Run("bg nothing REPLACE main", "wait 1.1");
            Engine(() => Scene.Manager.ChangeBackground(new ChangeBackgroundArgs { BgId = "" }));
            Run("wait 1.1");

            Assert.Equal("SpriteHandler(Clone)=1", Children("main"));
            Assert.Null(Read(() => Scene.Place("main").GetBGObjectName()));
        }

        [Fact]
        public void DelayPostponesTheChange()
        {
            // With a 0.5 s delay, nothing is added at 0.4 s, and by 0.6 s sea has appeared
            // starting from factor 0.
            Run("bg sea REPLACE main default 0.5", "wait 0.4");
            Assert.Equal("SpriteHandler(Clone)=1", Children("main"));

            Run("wait 0.2");
            Assert.StartsWith("SpriteHandler(Clone)=1 Sprite sea=0", Children("main"));
        }

        [Theory]
        [InlineData("blink", "SpriteHandler(Clone)=0 Sprite sea=1")]
        [InlineData("nosuch", "SpriteHandler(Clone)=1 Sprite sea=0.08")]
        public void TransitionIsLookedUpByIdWithTheDefaultAsFallback(string transition, string expected)
        {
            Run($"bg sea REPLACE main {transition}", "wait 0.1");

            Assert.Equal(expected, Children("main"));
        }

        [Fact]
        public void NewFadeTakesOverARunningOne()
        {
            // GetCopy gives this test its own fade instance, which it drives directly on a new
            // effect object.
            var fade = Read(() => Scene.Container.Resolve<PRIRETRO.TransitionEffectsStock>().GetByIdOrDefault("default").GetCopy());
            var effect = Read(() => new UnityEngine.GameObject("effect").AddComponent<Coffee.UIEffects.UITransitionEffect>());
            Engine(() =>
            {
                fade.InjectGoParent(effect.gameObject);
                fade.OnInstantiated();
                fade.SetEffectFactor(0);
                // Forget starts the fade to 1 without awaiting it, so the reverse fade below
                // begins while this one is still running.
                fade.TransitionToEffectFactorAsync(1, default).Forget();
            });
            Run("wait 0.5");
            Engine(() => fade.TransitionToEffectFactorAsync(0, default).Forget());
            Run("wait 0.2");

            // A factor between 0.2 and 0.5 shows the reverse fade carried on from the running
            // value rather than restarting from 1 or snapping to 0.
            Assert.InRange(Read(() => effect.effectFactor), 0.2f, 0.5f);
            Assert.True(Read(() => fade.IsTransitioning()));
        }

        [Fact]
        public void DefaultCoverIsShownOnAwakeOnTheDefaultPlaceOnly()
        {
            // On a fresh scene, only main holds the cover and that cover is active; bot1 has no
            // content.
            Assert.Equal("SpriteHandler(Clone)=1", Children("main"));
            Assert.True(Read(() => Scene.ContentParents["main"].GetChild(0).gameObject.activeSelf));
            Assert.Equal("", Children("bot1"));
        }

        [Fact]
        public void RemoveDestroysThePlaceAndTakesItOffTheList()
        {
            // The reference is taken before removal so the destroyed object can be checked
            // afterwards; Unity's == reports a destroyed object as null.
            var bot1 = Scene.Place("bot1");
            Run("bg x REMOVE bot1", "wait 0.1");

            Assert.True(Read(() => bot1 == null));
            Assert.Null(Scene.Place("bot1"));
            Assert.Single(Scene.Manager.GetAllActiveBackgroundPlaces());
        }

        [Fact]
        public void ChangeByNameGoesToTheLastUsedPlaceElseTheDefault()
        {
            // With no place used yet, a change by name goes to the default place, main.
            Run("name sea", "wait 1.1");
            Assert.Equal("sea", Read(() => Scene.Place("main").GetBGObjectName()));

            // After bot1 is used, the name change lands on bot1; 2.5 s covers both fades, so
            // forest has already been destroyed.
            Run("bg forest REPLACE bot1", "name sea", "wait 2.5");
            Assert.Equal("Sprite sea=1", Children("bot1"));
        }

        [Fact]
        public void PlaceLookupOrderIsExplicitPlaceThenNameThenLastUsedThenDefault()
        {
            var main = Scene.Place("main");
            var bot1 = Scene.Place("bot1");
            Engine(() =>
            {
                // An explicit Place wins over a different PlaceName, and an unknown name falls
                // back to the default, main.
                Assert.Same(bot1, Scene.Manager.GetBGPlaceOrDefault(new ChangeBackgroundArgs { Place = bot1, PlaceName = "main" }));
                Assert.Same(bot1, Scene.Manager.GetBGPlaceOrDefault(new ChangeBackgroundArgs { PlaceName = "bot1" }));
                Assert.Same(main, Scene.Manager.GetBGPlaceOrDefault(new ChangeBackgroundArgs { PlaceName = "gone" }));
            });
            Run("bg forest REPLACE bot1");
            // Once bot1 has been changed, empty args resolve to it as the last used place.
            Assert.Same(bot1, Read(() => Scene.Manager.GetBGPlaceOrDefault(new ChangeBackgroundArgs())));
        }

        [Fact]
        public void VideoIsPreparedFadedInAndPlayedToItsEndUnlessLooping()
        {
            // The clip is added at factor 0 while it prepares, is faded in and playing by 1.5 s,
            // and has stopped by 3.5 s because its 2 s run ended without looping.
            Scene.Manager.DefaultLoop = false;
            Run("bg clip REPLACE bot1", "wait 0.05");
            Assert.Equal("VideoClip clip=0", Children("bot1"));

            Run("wait 1.5");
            Assert.Equal("VideoClip clip=1", Children("bot1"));
            Assert.True(Read(() => Scene.Place("bot1").IsMainPlayingContent()));

            Run("wait 2");
            Assert.False(Read(() => Scene.Place("bot1").IsMainPlayingContent()));

            Scene.Manager.DefaultLoop = true;
            Run("bg clip REPLACE main", "wait 5");
            Assert.True(Read(() => Scene.Place("main").IsMainPlayingContent()));
        }

        [Fact]
        public void ReplacedVideoReleasesItsTexture()
        {
            Run("bg clip REPLACE bot1", "wait 1.5");
            // The render texture comes from the video player under bot1, read once the clip is
            // playing.
            var texture = Read(() => Scene.ContentParents["bot1"].GetChild(0).GetComponent<UnityEngine.Video.VideoPlayer>().targetTexture);
            Assert.True(Read(() => texture.IsCreated()));

            Run("bg sea REPLACE bot1", "wait 2.2");
            Assert.Equal("Sprite sea=1", Children("bot1"));
            Assert.False(Read(() => texture.IsCreated()));
        }

        [Fact]
        public void ChangeWithNoHandlerForItsDataIsDroppedAndLaterChangesGoOn()
        {
            // Texture2D data has no handler, so this change is dropped, and the sea change after
            // it must still go through.
            Engine(() => Scene.Place("bot1").ChangeBackground(new PlaceBackgroundArgs { BgId = "texture", typeData = new UnityEngine.Texture2D(1, 1) }));
            Run("wait 0.1", "bg sea REPLACE bot1", "wait 1.1");

            Assert.Equal("Sprite sea=1", Children("bot1"));
        }

        private static void Engine(System.Action action) => UnityEngine.Engine.Invoke(action);
    }
}
