/*
 * Exercises both message systems, CoreMessageManager and the older MessageDispatcher, under the
 * same rules. A tagged send reaches listeners added without a tag before the ones added for its
 * tag. Listeners added or removed from inside a handler only take effect on the next send.
 * TaggedTestMessage supplies the tag through ITaggedMessage.GetTag.
 */
using System.Collections.Generic;
using Xunit;

namespace Game.Tests.Core
{
    public class MessageBusTests
    {
        [Fact]
        public void TaggedSendReachesUntaggedThenTaggedListenersAndDefersListenerChanges()
        {
            CoreMessageManager.ClearListeners();
            var heard = new List<string>();
            System.Action<Message> late = m => heard.Add("late");
            System.Action<Message> removed = m => heard.Add("removed");
            CoreMessageManager.AddListener("Network.ad", m => heard.Add("any"));
            CoreMessageManager.AddListener("Network.ad", m =>
            {
                heard.Add("tag7");
                CoreMessageManager.AddListener("Network.ad", late);
                // Removing 'removed' here does not stop it hearing the send in progress, because
                // the first assertion still expects it. The removal only applies once the dispatch
                // ends.
                CoreMessageManager.RemoveListener("Network.ad", removed, "7");
            }, "7");
            CoreMessageManager.AddListener("Network.ad", removed, "7");
            CoreMessageManager.AddListener("Network.ad", m => heard.Add("tag8"), "8");

            CoreMessageManager.SendTaggedMessage("Network.ad", new TaggedTestMessage("7"));
            // 'late' is absent because it was added mid-dispatch, and 'tag8' is absent because the
            // message's tag is 7.
            Assert.Equal(new[] { "any", "tag7", "removed" }, heard);

            heard.Clear();
            CoreMessageManager.SendTaggedMessage("Network.ad", new TaggedTestMessage("7"));
            Assert.Contains("late", heard);
            Assert.DoesNotContain("removed", heard);
            Assert.DoesNotContain("tag8", heard);
            CoreMessageManager.ClearListeners();
        }

        [Fact]
        public void OldDispatcherDefersListenerChangesMadeDuringADispatch()
        {
            MessageDispatcher.ClearListeners();
            var heard = new List<string>();
            MessageHandler late = m => heard.Add("late");
            MessageDispatcher.AddListener("Hit", m =>
            {
                heard.Add("first");
                MessageDispatcher.AddListener("Hit", late);
            });
            MessageDispatcher.AddListener("Hit", m => heard.Add("tagged"), "3");

            // Tag 3 reaches the untagged listener and then the one added for 3. 'late', added
            // inside the first handler, is not called during this send.
            MessageDispatcher.SendMessageWithTag("Hit", "3");
            Assert.Equal(new[] { "first", "tagged" }, heard);

            heard.Clear();
            MessageDispatcher.SendMessage("Hit");
            // An untagged send skips the tag-3 listener but now reaches 'late', added during the
            // previous dispatch.
            Assert.Equal(new[] { "first", "late" }, heard);
            MessageDispatcher.ClearListeners();
        }
    }

    public class TaggedTestMessage : Message, ITaggedMessage
    {
        private readonly string _tag;
        public TaggedTestMessage(string tag) { _tag = tag; }
        public string GetTag() { return _tag; }
    }
}
