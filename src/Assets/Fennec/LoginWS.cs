/*
 * Account requests to the game server over the shared client held by WraperClass: each method
 * packs its arguments into a table keyed by small byte ids, sends it with a numeric command code,
 * and passes the reply's integer at key 0 to the caller. Login and Registration both send the
 * HashPassword result rather than the password as typed.
 */
using Fennec.Client;
using Fennec.Client.XDO;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Assets.Fennec
{
    public static class LoginWS
    {
        /// <summary>
        /// Sends command 1 with the login at key 0 and the hashed password at key 1; the callback
        /// gets only the integer at reply key 0.
        /// </summary>
        public static void Login(string login, string password, Action<int> callback)
        {
            Client client = WraperClass.Instance.Client;
            client.SendRequest(new XShort(0x01), new XTable().AsString(0x00, login).AsString(0x01, HashPassword(password)), (c, r) =>
            {
                callback(r.Data.GetInt(0x00));
            });
        }

        /// <summary>
        /// Sends command 2 with an empty table; the reply is not read and the caller is not
        /// notified.
        /// </summary>
        public static void Logout()
        {
            Client client = WraperClass.Instance.Client;
            client.SendRequest(new XShort(0x02), new XTable(), (c, r) =>
            {

            });
        }

        /// <summary>
        /// Same reply handling as Login; keys 0 to 3 carry login, hashed password, email and name
        /// in that order.
        /// </summary>
        public static void Registration(string login, string password, string email, string name, Action<int> callback)
        {
            Client client = WraperClass.Instance.Client;
            client.SendRequest(new XShort(0x03), new XTable().AsString(0x00, login).AsString(0x01, HashPassword(password)).AsString(0x02, email).AsString(0x03, name), (c, r) =>
            {
                callback(r.Data.GetInt(0x00));
            });
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-1, hashes that 20-byte digest again, and writes each
        /// byte as two lowercase hex digits, so the result is always 40 characters; a null password
        /// makes GetBytes throw.
        /// </summary>
        static string HashPassword(string password)
        {
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password);

            using (var sha1 = SHA1.Create())
            {
                byte[] hashBytes = sha1.ComputeHash(sha1.ComputeHash(passwordBytes));
                var sb = new StringBuilder();

                foreach (var h in hashBytes)
                {
                    sb.AppendFormat("{0:x2}", h);
                }
                return sb.ToString();
            }
        }
    }
}
