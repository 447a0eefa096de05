// Stand-in for UnityEngine.WWWForm: the fields of a form that WWW posts (application/x-www-form-urlencoded).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
		}

		// The request body: name=value pairs joined by '&', each part escaped as WWW.EscapeURL does.
		internal byte[] data
		{
			get
			{
				StringBuilder body = new StringBuilder();
				foreach (KeyValuePair<string, string> field in m_Fields)
				{
					if (body.Length > 0) body.Append('&');
					body.Append(WWW.EscapeURL(field.Key)).Append('=').Append(WWW.EscapeURL(field.Value));
				}
				return Encoding.ASCII.GetBytes(body.ToString());
			}
		}
	}
}
