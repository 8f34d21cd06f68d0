/*
 * Checks how ENQUEUE changes wait behind a video, and how commands run through CommandManager are
 * undone.
 */
using Commands;
using Xunit;

namespace Tests
{
    public class QueueAndCommandTests : SceneTest
    {
        [Fact]
        public void EnqueuedChangeWaitsForTheVideoToPlayToItsEnd()
        {
            // With looping off, sea waits in queueBg while the 2 s clip plays, and it is shown
            // only after the clip ends.
            Run("loop off", "bg clip ENQUEUE bot1", "bg sea ENQUEUE bot1", "wait 2.5");
            Assert.Equal("VideoClip clip=1", Children("bot1"));
            Assert.Equal(1, Read(() => Scene.Place("bot1").queueBg.Count));

            Run("wait 2");
            Assert.Equal("VideoClip clip=0 Sprite sea=1", Children("bot1"));
        }

        [Fact]
        public void ChangeQueuedBehindALoopingVideoWaitsUntilAReplaceTakesOver()
        {
            // A looping clip never ends, so the queued sea never starts; a REPLACE takes over and
            // stops the video.
            Run("bg clip ENQUEUE bot1", "wait 1.5", "bg sea ENQUEUE bot1", "wait 5");
            Assert.Equal("VideoClip clip=1", Children("bot1"));

            Run("bg forest REPLACE bot1", "wait 1.1");
            Assert.Equal("VideoClip clip=0 Sprite forest=1", Children("bot1"));
            Assert.False(Read(() => Scene.Place("bot1").IsMainPlayingContent()));
        }

        [Fact]
        public void UndoOfAChangeCommandRestoresThePreviousBackgroundOnItsPlace()
        {
            // Only the cmd line goes through the command manager, so undo reverts main to forest
            // and leaves bot1 as it was.
            Run("bg forest REPLACE main", "bg forest REPLACE bot1", "wait 1.1", "cmd sea REPLACE main", "wait 1.1");
            Assert.Equal("sea", Read(() => Scene.Place("main").GetBGObjectName()));

            Run("undo", "wait 1.1");
            Assert.Equal("forest", Read(() => Scene.Place("main").GetBGObjectName()));
            Assert.Equal("Sprite forest=1", Children("bot1"));
        }

        [Fact]
        public void ChangeCommandWithAnEmptyIdIsNotExecutedNorUndone()
        {
            Run("cmd", "wait 1.1");

            Assert.Equal("SpriteHandler(Clone)=1", Children("main"));
            // An empty cmd changes nothing and leaves nothing on the undo stack, so Undo returns
            // false.
            Assert.False(Read(() => Scene.Container.Resolve<CommandManager>().Undo()));
        }

        [Fact]
        public void LoopCommandSetsDefaultLoopAndItsUndoRestoresIt()
        {
            Run("loop off");
            Assert.False(Scene.Manager.DefaultLoop);

            Run("undo");
            // A fresh scene loops by default, so undoing loop off sets DefaultLoop back to true.
            Assert.True(Scene.Manager.DefaultLoop);
        }
    }
}
