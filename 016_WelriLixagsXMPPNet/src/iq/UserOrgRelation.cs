/*
 * Defines a custom IQ payload element and an IQ stanza that carries it. UserOrgRelation is an
 * agsXMPP Element whose string properties read and write child tags of the same name.
 * UserOrgRelationIq creates one payload, attaches it as the query, and generates an id; the
 * chained constructors then add the type, the recipient and the sender in turn.
 */
using System;
using System.Linq;
using agsXMPP.protocol.client;
using agsXMPP;
using agsXMPP.Xml.Dom;

namespace WelriLix.agsXMPPNet.iq
{
	/// <summary>
	/// 获得组织架构的类型
	/// </summary>
	public class UserOrgRelation : Element
	{
		public UserOrgRelation()
		{
			TagName = "req";
			Namespace = "com:jalneza:getrel";
		}

		public string Req
		{
			// Reads a child tag named "req" inside an element whose own tag is also "req".
			get { return GetTag("req"); }
			set { SetTag("req", value); }
		}

		public string Params
		{
			get { return GetTag("params"); }
			set { SetTag("params", value); }
		}

		public string Action
		{
			get { return GetTag("action"); }
			set { SetTag("action", value); }
		}

		public string Code
		{
			get { return GetTag("code"); }
			set { SetTag("code", value); }
		}

		public string Resp
		{
			get { return GetTag("resp"); }
			set { SetTag("resp", value); }
		}
	}

	public class UserOrgRelationIq : IQ
	{
		/// <summary>
		/// The field initializer runs before the constructor body, so the payload exists when it is
		/// assigned to base.Req.
		/// </summary>
		private UserOrgRelation m_group = new UserOrgRelation();
		public UserOrgRelationIq()
		{
			base.Req = m_group;
			// A generated id lets the reply stanza be matched to this request.
			GenerateId();
		}

		public UserOrgRelationIq(IqType type)
			: this()
		{
			Type = type;
		}

		public UserOrgRelationIq(IqType type, Jid to)
			: this(type)
		{
			To = to;
		}

		public UserOrgRelationIq(IqType type, Jid to, Jid from)
			: this(type, to)
		{
			From = from;
		}

		/// <summary>
		/// Hides IQ.Req with a typed, read-only getter that returns the same instance attached to
		/// the base.
		/// </summary>
		public new UserOrgRelation Req
		{
			get { return m_group; }
		}
	}
}
