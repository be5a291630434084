/*
 * Sends usage-analytics events for chat actions: every distinct message type given is tracked, and
 * the chat type only when the target differs from the previous one. Each event is read from a
 * DataAnalysisAttribute on the enum value and reported as $ClientClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Common;
using WelriLix.Common.Extend;
using WelriLix.PlainObject.DataAnalysis;

namespace WelriLix.proxys
{
    public partial class XMPPServerProxy
    {
        /// <summary>
        /// Last target seen by SendAnalysisMessage; starts null.
        /// </summary>
        private string _lastAnalysisId;

        public void SendAnalysisMessage(string targetId, AnalysisChatType type, params AnalysisMessageType[] messageTypes)
        {
            var messageType = messageTypes
                .Where(m => m != AnalysisMessageType.None)
                .Distinct()
                .ToList();
            // When no types are given or all are None, nothing at all is tracked, not even the
            // chat type.
            if (!messageType.Any())
                return;

            // Only the last target is remembered, so targets u1, u2, u1 track the chat type three
            // times, while u1, u1 track it once.
            if (CheckAnalysisTargetId(targetId))
                TrackAnalysisData(type);

            foreach (var t in messageType)
            {
                TrackAnalysisData(t);
            }
        }

        private bool CheckAnalysisTargetId(string targetId)
        {
            if (_lastAnalysisId == targetId)
                return false;

            _lastAnalysisId = targetId;
            return true;
        }

        public void TrackAnalysisData(Enum ex, string message = null)
        {
            // Enum values without a DataAnalysisAttribute are silently skipped.
            var attr = ex.GetAttribute<DataAnalysisAttribute>();
            if (attr == null)
                return;

            // The eventValue is the given message when one is passed, otherwise the attribute's
            // Value.
            AlreRa.GarmeNixLocator.Current.Track("$ClientClick", new Dictionary<string, object>
            {
                { "eventKey", attr.Key },
                { "eventValue", message??attr.Value }
            });
        }
    }
}
