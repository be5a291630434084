// Stand-in for the platform's web API: what the stand-in keeps (accounts and company codes from a data file, tokens it issues, files and records it is sent).
namespace PlatformServer
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json.Linq;

    public class Store
    {
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, byte[]> _files = new ConcurrentDictionary<string, byte[]>();

        public Store(string dataFile, string baseAddress)
        {
            Data = dataFile != null && File.Exists(dataFile) ? JObject.Parse(File.ReadAllText(dataFile)) : new JObject();
            BaseAddress = baseAddress;
        }

        /// <summary>The data file as read, and the collections the routes add to it.</summary>
        public JObject Data { get; }

        public string BaseAddress { get; }

        /// <summary>A named list of the data file ("accounts", "companyCodes", ...), made empty when missing.</summary>
        public JArray List(string name)
        {
            lock (Data)
            {
                if (!(Data[name] is JArray list))
                {
                    Data[name] = list = new JArray();
                }
                return list;
            }
        }

        /// <summary>Adds a record to a named list.</summary>
        public JObject Add(string name, JObject record)
        {
            JArray list = List(name);
            lock (Data) { list.Add(record); }
            return record;
        }

        /// <summary>The first record of a list whose field equals the value.</summary>
        public JObject Find(string name, string field, string value)
        {
            JArray list = List(name);
            lock (Data) { return list.OfType<JObject>().FirstOrDefault(o => (string)o[field] == value); }
        }

        /// <summary>The account whose userName (or account / phone) and password match, else null.</summary>
        public JObject Login(string userName, string password)
        {
            JArray list = List("accounts");
            lock (Data)
            {
                return list.OfType<JObject>().FirstOrDefault(a =>
                    ((string)a["userName"] == userName || (string)a["account"] == userName || (string)a["phone"] == userName)
                    && (string)a["password"] == password);
            }
        }

        public string IssueToken(string user)
        {
            string token = Guid.NewGuid().ToString("N");
            _tokens[token] = user ?? "";
            return token;
        }

        /// <summary>The user a token was issued to, or null for a stale or unknown token.</summary>
        public string UserOfToken(string token)
        {
            return token != null && _tokens.TryGetValue(token, out string user) ? user : null;
        }

        /// <summary>Makes every issued token stale.</summary>
        public void ExpireTokens()
        {
            _tokens.Clear();
        }

        public string SaveFile(byte[] data)
        {
            string id = Guid.NewGuid().ToString("N");
            _files[id] = data;
            return id;
        }

        public void SaveFile(string id, byte[] data)
        {
            _files[id] = data;
        }

        public byte[] GetFile(string id)
        {
            return id != null && _files.TryGetValue(id, out byte[] data) ? data : null;
        }
    }
}
