// Stand-in for the game's Fennec server: answers every request code in-process, from its data file
// (stubs/Fennec/server.json, or the file FENNEC_SERVER_DATA names) and its own state, kept in
// Application.persistentDataPath/server-state.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Fennec.Client.XDO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using FennecClient = Fennec.Client.Client;

namespace Fennec.Server;

public class GameServer
{
    /// <summary>
    /// When false the server cannot be reached: Connect never calls back and requests get no reply.
    /// </summary>
    public static bool Reachable = true;

    private static GameServer current;

    private static readonly string[] LevelFields = { "charactersIds", "restrictions", "levelTime", "winsNeeded", "lifePercent", "starsRewards", "levelModelId", "version" };
    private static readonly string[] CharacterFields = { "characterId", "nameId", "selectedStyle", "maxLifeValue", "extraHealth", "totalDamage", "aiDifficulty", "version" };
    private static readonly string[] WeaponFields = { "health", "damage", "upgradeTime", "spType", "spNeeded" };
    private static readonly string[] SuperPunchFields = { "damage", "upgradeTime", "spType", "spNeeded" };

    private readonly string dataPath, statePath;
    private readonly JObject data;
    private readonly State state;
    private readonly Dictionary<FennecClient, Session> sessions = new Dictionary<FennecClient, Session>();

    private class Session
    {
        public string device = "";
        public string account;
        public string Identity { get { return account != null ? "account:" + account : device; } }
    }

    /// <summary>
    /// A profile is the UserData XTable in JSON form; rev is its revision, the checkID.
    /// </summary>
    private class Profile
    {
        public long rev;
        public JObject table;
    }

    private class State
    {
        public Dictionary<string, JObject> accounts = new Dictionary<string, JObject>();
        public Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
        public Dictionary<string, string> usedCodes = new Dictionary<string, string>();
        public Dictionary<string, JObject> devices = new Dictionary<string, JObject>();
        public List<string> orders = new List<string>();
    }

    private GameServer(string dataPath, string statePath)
    {
        this.dataPath = dataPath;
        this.statePath = statePath;
        data = JObject.Parse(File.ReadAllText(dataPath));
        state = File.Exists(statePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath)) : new State();
        foreach (JProperty account in Section("accounts").Properties())
        {
            if (state.accounts.ContainsKey(account.Name))
                continue;
            JObject entry = (JObject)account.Value.DeepClone();
            JObject table = entry["profile"] as JObject;
            entry.Remove("profile");
            state.accounts[account.Name] = entry;
            if (table != null)
            {
                table["7"] = entry["checkID"];
                state.profiles["account:" + account.Name] = new Profile { rev = (long)entry["checkID"], table = table };
            }
        }
    }

    internal static XTable Handle(FennecClient client, short code, XTable request)
    {
        string dataPath = Environment.GetEnvironmentVariable("FENNEC_SERVER_DATA");
        if (string.IsNullOrEmpty(dataPath))
            dataPath = Path.Combine(AppContext.BaseDirectory, "stubs", "Fennec", "server.json");
        string statePath = Path.Combine(Application.persistentDataPath, "server-state.json");
        if (current == null || current.dataPath != dataPath || current.statePath != statePath)
            current = new GameServer(dataPath, statePath);

        Session session;
        if (!current.sessions.TryGetValue(client, out session))
            current.sessions[client] = session = new Session();
        XTable reply = current.Answer(session, code, request);
        File.WriteAllText(statePath, JsonConvert.SerializeObject(current.state, Formatting.Indented));
        return reply;
    }

    private XTable Answer(Session session, short code, XTable request)
    {
        XTable reply = new XTable();
        switch (code)
        {
            case 0x01:
                // Login sends hex(SHA1(SHA1(password))) at 0x01; auth sends a device id, and with a push
                // token its language, platform and token, kept for pushes to that device.
                string hash = request.GetString(1);
                if (hash != null && hash.Length == 40 && hash.All(Uri.IsHexDigit))
                    return reply.AsInt(0, Login(session, request.GetString(0), hash) ? 0 : 1);
                session.device = request.GetString(0) ?? "";
                if (request.GetString(3) != null)
                    state.devices[session.device] = new JObject { ["language"] = request.GetString(1), ["platform"] = request.GetString(2), ["pushToken"] = request.GetString(3) };
                return reply.AsInt(0, 0);
            case 0x02:
                session.account = null;
                return reply;
            case 0x03:
                return reply.AsInt(0, Register(session, request) ? 0 : 1);
            case 0x0A:
                return Sync(session, request);
            case 0x0B:
                return reply.AsInt(0, ProfileValue(session, "2"));
            case 0x0C:
                // Energy lives in the stored profile; without one there is none to change.
                Profile stored;
                if (state.profiles.TryGetValue(session.Identity, out stored))
                    stored.table["2"] = request.GetInt(0);
                return reply.AsInt(0, ProfileValue(session, "2"));
            case 0x13:
                return reply.AsInt(0, ProfileValue(session, "0")).AsInt(1, ProfileValue(session, "1"));
            case 0x15:
                return reply.AsByte(0, AcceptPurchase(request.GetString(0), request.GetString(2)) ? (byte)0 : (byte)1);
            case 0x16:
                XList accepted = new XList();
                XList purchases = request.GetList(0);
                for (int i = 0; purchases != null && i < purchases.Count; i++)
                    if (AcceptPurchase(purchases.GetTable(i).GetString(0), purchases.GetTable(i).GetString(2)))
                        accepted.AddString(purchases.GetTable(i).GetString(0));
                return reply.AsList(0, accepted);
            case 0x1E:
                // The same code serves redemption (a code string at 0x00) and the character list (no payload).
                if (request.GetString(0) != null)
                    return Redeem(session, request.GetString(0));
                XList ids = new XList();
                Profile profile;
                if (state.profiles.TryGetValue(session.Identity, out profile) && profile.table["4"] != null)
                    foreach (JToken character in profile.table["4"])
                        ids.AddString((string)character["0"]);
                return reply.AsList(0, ids);
            default:
                return reply;
        }
    }

    private bool Login(Session session, string login, string hash)
    {
        JObject account;
        if (login == null || !state.accounts.TryGetValue(login, out account) || (string)account["password"] != hash)
            return false;
        session.account = login;
        return true;
    }

    private bool Register(Session session, XTable request)
    {
        string login = request.GetString(0);
        if (login == null || state.accounts.ContainsKey(login))
            return false;
        state.accounts[login] = new JObject { ["password"] = request.GetString(1), ["email"] = request.GetString(2), ["name"] = request.GetString(3) };
        session.account = login;
        return true;
    }

    /// <summary>
    /// The uploaded profile is stored when the client holds the stored revision or, on a device
    /// (not an account), has never taken one (checkID 0); otherwise the server's newer copy goes
    /// back. Levels and characters newer than the client's versions, and deletions of ones it
    /// holds, come with the shop, settings and configs.
    /// </summary>
    private XTable Sync(Session session, XTable request)
    {
        XTable upload = request.GetTable(1);
        Profile profile;
        state.profiles.TryGetValue(session.Identity, out profile);
        if (upload != null && (profile == null || upload.GetLong(7) == profile.rev || (upload.GetLong(7) == 0 && session.account == null)))
        {
            profile = new Profile { rev = profile == null ? 1 : profile.rev + 1, table = (JObject)ToJson(upload) };
            profile.table["7"] = profile.rev;
            state.profiles[session.Identity] = profile;
        }

        XMap settings = new XMap();
        foreach (JProperty setting in Section("settings").Properties())
            settings.Put(setting.Name, setting.Value.Type == JTokenType.Object ? setting.Value.ToString(Formatting.None) : ((JValue)setting.Value).Value);
        XList shop = new XList();
        foreach (JProperty item in Section("shop").Properties())
            shop.AddTable(Table((JObject)item.Value, 1, "Name", "Sum", "Price").AsString(0, item.Name));

        XTable reply = new XTable()
            .AsList(1, Changes(Section("levels"), request.GetList(2), level => Table(level, 0, LevelFields)))
            .AsList(3, Changes(Section("characters"), request.GetList(3), CharacterTable))
            .AsList(4, shop)
            .AsMap(5, settings)
            .AsMap(6, Configs(Section("weaponConfigs"), WeaponFields))
            .AsMap(7, Configs(Section("superPunchConfigs"), SuperPunchFields));
        if (profile != null)
            reply.AsLong(0, profile.rev).AsTable(2, (XTable)FromJson(profile.table));
        return reply;
    }

    /// <summary>
    /// {0 id, 1 entry} for each entry newer than the client's or unknown to it; {0 id} alone for
    /// each null (deleted) entry the client still holds.
    /// </summary>
    private static XList Changes(JObject entries, XList versions, Func<JObject, XTable> toTable)
    {
        Dictionary<string, int> held = new Dictionary<string, int>();
        for (int i = 0; versions != null && i < versions.Count; i++)
            held[versions.GetTable(i).GetString(0)] = versions.GetTable(i).GetInt(1);

        XList list = new XList();
        foreach (JProperty entry in entries.Properties())
        {
            int version;
            bool isHeld = held.TryGetValue(entry.Name, out version);
            if (entry.Value.Type == JTokenType.Null)
            {
                if (isHeld)
                    list.AddTable(new XTable().AsString(0, entry.Name));
            }
            else if (!isHeld || version < (int)entry.Value["version"])
                list.AddTable(new XTable().AsString(0, entry.Name).AsTable(1, toTable((JObject)entry.Value)));
        }
        return list;
    }

    private static XTable CharacterTable(JObject character)
    {
        XList weapons = new XList();
        foreach (JProperty weapon in ((JObject)character["weaponData"]).Properties())
            weapons.AddTable(Table((JObject)weapon.Value, 1, "levelIndex", "starsCount", "upgradeTime").AsString(0, weapon.Name));
        XList styles = new XList();
        foreach (JObject style in (JArray)character["superPunchData"]["styles"])
        {
            XList stages = new XList();
            foreach (JObject stage in (JArray)style["stages"])
                stages.AddTable(Table(stage, 0, "levelId", "upgradeTime"));
            styles.AddTable(Table(style, 0, "currentLevel").AsList(1, stages));
        }
        return Table(character, 0, CharacterFields).AsList(8, weapons).AsList(9, styles);
    }

    /// <summary>
    /// Per hero, the config's three key levels flattened into rows {0, 1, 2 keys, 3.. fields}.
    /// </summary>
    private static XMap Configs(JObject heroes, string[] fields)
    {
        XMap map = new XMap();
        foreach (JProperty hero in heroes.Properties())
        {
            XList rows = new XList();
            foreach (JProperty a in ((JObject)hero.Value).Properties())
                foreach (JProperty b in ((JObject)a.Value).Properties())
                    foreach (JProperty c in ((JObject)b.Value).Properties())
                        rows.AddTable(Table((JObject)c.Value, 3, fields).AsString(0, a.Name).AsString(1, b.Name).AsString(2, c.Name));
            map.Put(hero.Name, rows);
        }
        return map;
    }

    /// <summary>
    /// 0x00: 0 ok, 2 used by another player, 3 unknown, 4 already redeemed by this player,
    /// 5 expired, 6 this player redeemed a code of the same group. 0x01 on success:
    /// [{0 item type (0 gold, 1..4 SP1..SP4), 1 amount}].
    /// </summary>
    private XTable Redeem(Session session, string text)
    {
        string code = text.Trim().ToUpperInvariant();
        JObject codes = Section("codes");
        JObject entry = codes[code] as JObject;
        string user;
        if (entry == null)
            return new XTable().AsInt(0, 3);
        if (entry["expires"] != null && DateTime.Parse((string)entry["expires"], CultureInfo.InvariantCulture) < DateTime.Now)
            return new XTable().AsInt(0, 5);
        if (state.usedCodes.TryGetValue(code, out user))
            return new XTable().AsInt(0, user == session.Identity ? 4 : 2);
        string group = (string)entry["group"];
        if (group != null && state.usedCodes.Any(used => used.Value == session.Identity && (string)codes[used.Key]?["group"] == group))
            return new XTable().AsInt(0, 6);

        state.usedCodes[code] = session.Identity;
        XList rewards = new XList();
        foreach (JProperty reward in ((JObject)entry["rewards"]).Properties())
            rewards.AddTable(new XTable().AsInt(0, int.Parse(reward.Name)).AsInt(1, (int)reward.Value));
        return new XTable().AsInt(0, 0).AsList(1, rewards);
    }

    /// <summary>
    /// A purchase report is accepted once per order id, for products the shop sells.
    /// </summary>
    private bool AcceptPurchase(string productId, string orderId)
    {
        if (productId == null || Section("shop")[productId] == null || orderId == null || state.orders.Contains(orderId))
            return false;
        state.orders.Add(orderId);
        return true;
    }

    private int ProfileValue(Session session, string key)
    {
        Profile profile;
        return state.profiles.TryGetValue(session.Identity, out profile) && profile.table[key] != null ? (int)profile.table[key] : 0;
    }

    private JObject Section(string name)
    {
        return data[name] as JObject ?? new JObject();
    }

    /// <summary>
    /// fields[i] of the source at key first + i.
    /// </summary>
    private static XTable Table(JObject source, int first, params string[] fields)
    {
        XTable table = new XTable();
        for (int i = 0; i < fields.Length; i++)
            table.Set((byte)(first + i), FromJson(source[fields[i]]));
        return table;
    }

    /// <summary>
    /// An object whose keys are all numbers is an XTable, any other object an XMap.
    /// </summary>
    private static object FromJson(JToken token)
    {
        if (token is JObject obj)
        {
            byte key;
            if (obj.Properties().All(p => byte.TryParse(p.Name, out key)))
            {
                XTable table = new XTable();
                foreach (JProperty p in obj.Properties())
                    table.Set(byte.Parse(p.Name), FromJson(p.Value));
                return table;
            }
            XMap map = new XMap();
            foreach (JProperty p in obj.Properties())
                map.Put(p.Name, FromJson(p.Value));
            return map;
        }
        if (token is JArray array)
        {
            XList list = new XList();
            foreach (JToken item in array)
                list.Items.Add(FromJson(item));
            return list;
        }
        if (token != null && token.Type == JTokenType.Integer && (long)token >= int.MinValue && (long)token <= int.MaxValue)
            return (int)token;
        return (token as JValue)?.Value;
    }

    private static JToken ToJson(object value)
    {
        if (value is XTable table)
            return new JObject(table.Values.Select(pair => new JProperty(pair.Key.ToString(), ToJson(pair.Value))));
        if (value is XList list)
            return new JArray(list.Items.Select(ToJson));
        if (value is XMap map)
            return new JObject(map.Values.Select(pair => new JProperty(pair.Key, ToJson(pair.Value))));
        return new JValue(value);
    }
}
