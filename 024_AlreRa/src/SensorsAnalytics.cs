/*
 * Builds analytics event messages and hands each one to an IConsumer. Registered super properties
 * are copied into every later event, and the event's own properties override them on the same key.
 * The message then gets its type, event name, distinct id and a millisecond timestamp. Flush and
 * Shutdown only forward to the consumer.
 */
using System;
using System.Collections.Generic;

namespace AlreRa
{
    /// <summary>
    /// 组装埋点事件（用户、事件名、时间、超级属性加事件属性）并交给发送方
    /// </summary>
    internal class SensorsAnalytics
    {
        private readonly IConsumer _consumer;
        /// <summary>
        /// Guards _superProperties so that registration and event building never touch the
        /// dictionary at the same time.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Dictionary<string, object> _superProperties = new Dictionary<string, object>();

        public SensorsAnalytics(IConsumer consumer)
        {
            _consumer = consumer;
        }

        /// <summary>
        /// 注册超级属性，同名的覆盖
        /// </summary>
        public void RegisterSuperPropperties(Dictionary<string, object> properties)
        {
            lock (_lock)
            {
                foreach (var property in properties)
                {
                    _superProperties[property.Key] = property.Value;
                }
            }
        }

        /// <summary>
        /// 记录事件
        /// </summary>
        public void Track(string distinctId, string eventName, Dictionary<string, object> properties)
        {
            AddEvent("track", eventName, distinctId, null, properties);
        }

        /// <summary>
        /// 登录：把匿名ID关联到登录账号
        /// </summary>
        public void TrackSignUp(string loginId, string anonymousId)
        {
            AddEvent("track_signup", "$SignUp", loginId, anonymousId, null);
        }

        public void Flush()
        {
            _consumer.Flush();
        }

        public void Shutdown()
        {
            _consumer.Close();
        }

        private void AddEvent(string type, string eventName, string distinctId, string originalId, Dictionary<string, object> properties)
        {
            // Each event gets a fresh dictionary, so later registrations don't change its property
            // set. The lock covers only the copy.
            var allProperties = new Dictionary<string, object>();
            lock (_lock)
            {
                foreach (var property in _superProperties)
                {
                    allProperties[property.Key] = property.Value;
                }
            }
            if (properties != null)
            {
                foreach (var property in properties)
                {
                    // Event properties are copied second and win on a shared key: super {a:1, b:2}
                    // plus event {b:3} gives {a:1, b:3}.
                    allProperties[property.Key] = property.Value;
                }
            }

            var message = new Dictionary<string, object>
            {
                { "type", type },
                { "event", eventName },
                { "distinct_id", distinctId },
                { "time", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds },
                { "properties", allProperties },
            };
            // Only sign-up messages carry original_id, because Track passes null.
            if (originalId != null)
            {
                message["original_id"] = originalId;
            }
            _consumer.Send(message);
        }
    }
}
