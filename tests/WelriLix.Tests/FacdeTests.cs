using System;
using System.Collections.Generic;
using System.Windows.Threading;
using WelriLix.core;
using WelriLix.facd;
using Xunit;

namespace WelriLix.Tests
{
    public class FacdeTests
    {
        private class ListeningMediator : IMediator
        {
            private readonly string _key;
            private readonly List<string> _names;

            public ListeningMediator(string key, params string[] names)
            {
                _key = key;
                _names = new List<string>(names);
            }

            public List<INotification> Received { get; } = new List<INotification>();

            public IFacde facde { get; set; }

            public string Key
            {
                get { return _key; }
            }

            public DispatcherObject GetViewUI()
            {
                return null;
            }

            public List<string> LstNotification()
            {
                return _names;
            }

            public void HandNotification(INotification action)
            {
                Received.Add(action);
            }
        }

        private class CountingCommand : CommandBase
        {
            public static readonly List<object> Bodies = new List<object>();

            public override void Execute(INotification action)
            {
                Bodies.Add(action.GetBody());
            }
        }

        [Fact]
        public void NotificationReachesTheMediatorsThatListItAndRunsTheCommand()
        {
            var facde = AppFacde.GetInstance();
            var listening = new ListeningMediator("FacdeTests_listening", "FacdeTests_opened");
            var other = new ListeningMediator("FacdeTests_other", "FacdeTests_closed");
            facde.RegistMediator(listening);
            facde.RegistMediator(other);
            facde.RegistCommand("FacdeTests_opened", typeof(CountingCommand));

            facde.SendNotification("FacdeTests_opened", "1001");

            Assert.Same(facde, listening.facde);
            Assert.Single(listening.Received);
            Assert.Equal("FacdeTests_opened", listening.Received[0].GetNotificationType());
            Assert.Equal("1001", listening.Received[0].GetBody());
            Assert.Empty(other.Received);
            Assert.Contains("1001", CountingCommand.Bodies);
            Assert.Same(listening, facde.GetMediator("FacdeTests_listening"));
        }

        [Fact]
        public void RemovedOrReplacedMediatorGetsNoMoreNotifications()
        {
            var facde = AppFacde.GetInstance();
            var first = new ListeningMediator("FacdeTests_window", "FacdeTests_refresh");
            facde.RegistMediator(first);
            var second = new ListeningMediator("FacdeTests_window", "FacdeTests_refresh");
            facde.RegistMediator(second);

            facde.SendNotification("FacdeTests_refresh");
            Assert.Empty(first.Received);
            Assert.Single(second.Received);

            facde.RemoveMediator("FacdeTests_window");
            facde.SendNotification("FacdeTests_refresh");
            Assert.Single(second.Received);
            Assert.Null(facde.GetMediator("FacdeTests_window"));
        }
    }
}
