/*
 * Builds one small, linked data set and prints it through the entity classes' own properties, then
 * lists connection strings. There are two players, one licence key and two users. Three connected
 * apps are made in a loop: apps 1 and 2 go to the hall player and app 3 to the shop player. Each
 * app gets its player data, one activation of the shared key and a UserPlayer link to admin, and
 * app 1 also gets a link to guest. The records are made on the default session after Connect, so
 * Connect must come first.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using EltenoDB.Elteno;

namespace EltenoDB.Example
{
    /// <summary>
    /// Makes a few records of each class on the default session, links them through their
    /// associations, prints them, then prints the connection string for each provider.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // AutoCreateOption.None asks XPO to create neither the database nor its schema, so
            // they are expected to exist already.
            new ConnectionHelper(ConnectionHelper.POSTGRESQL, "127.0.0.1", "Elteno", "elteno", "secret").Connect(AutoCreateOption.None);
            Session session = XpoDefault.Session;
            DateTime now = DateTime.Now;

            // Only hall gets a UsingDate, a year from now, so the printout sets a player with a
            // usage date against one without.
            var hall = new Player(session) { ServerId = 1001, LocalName = "Hall", UsingDate = now.AddYears(1) };
            var shop = new Player(session) { ServerId = 1002, LocalName = "Shop" };
            var key = new LicenseKey(session) { Key = "EXAMPLE-KEY", UsingCount = 3, Owner = "Example Ltd" };
            var admin = new User(session) { Username = "admin", Email = "admin@example.com", IsValidated = true };
            var guest = new User(session) { Username = "guest", Email = "guest@example.com" };
            for (int i = 1; i <= 3; i++)
            {
                // For i = 1, 2 and 3 this gives ServerId 2001 to 2003, version 1.0.1 to 1.0.3, and
                // a last connection 50, 100 and 150 seconds before now.
                var app = new ConnectedApp(session)
                {
                    ServerId = 2000 + i, LocalName = "Screen " + i, IsPlayer = true, Version = "1.0." + i,
                    LastConnectionDate = now.AddSeconds(-50 * i), Player = i < 3 ? hall : shop
                };
                new PlayerData(session) { ConnectedApp = app, Owner = "Example Ltd", PurchaseDate = now.Date };
                // All three activations use the same key, whose UsingCount is 3, so the key line
                // ends up comparing three activations with a count of 3.
                new LicenseActivation(session) { ConnectedApp = app, LicenseKey = key, ComputerCode = "PC-" + i, ActivationDate = now };
                // No runs 1 to 3 for admin, so app 1 has two user links, admin's and guest's,
                // while apps 2 and 3 have one each.
                new UserPlayer(session) { User = admin, Player = app, No = i };
                if (i == 1)
                    new UserPlayer(session) { User = guest, Player = app, No = 1 };
            }

            foreach (Player player in new[] { hall, shop })
            {
                Console.WriteLine("Player {0} {1}: demo={2}, apps={3}", player.ServerId, player.LocalName, player.IsDemo, player.ConnectedApps.Count);
                foreach (ConnectedApp app in player.ConnectedApps)
                    Console.WriteLine("  app {0} {1} v{2}: online={3}, users={4}, activations={5}",
                        app.ServerId, app.LocalName, app.Version, app.IsOnline, app.UserPlayers.Count, app.LicenseActivations.Count);
            }
            foreach (User user in new[] { admin, guest })
                Console.WriteLine("User {0} <{1}>: validated={2}, apps={3}", user.Username, user.Email, user.IsValidated, user.UserPlayers.Count);
            Console.WriteLine("Licence key {0} of {1}: {2} of {3} activated", key.Key, key.Owner, key.LicenseActivations.Count, key.UsingCount);

            // "other" matches none of the ConnectionHelper constants, so its lines show what
            // GetConnectionString makes of an unknown provider name.
            foreach (string provider in new[] { ConnectionHelper.MSSQL, ConnectionHelper.FIREBIRD, ConnectionHelper.POSTGRESQL, "other" })
            {
                Console.WriteLine(provider + ":");
                // The three calls drop the details step by step: server with credentials, server
                // without credentials, and finally no server at all.
                Console.WriteLine("  server and user: " + ConnectionHelper.GetConnectionString(provider, "127.0.0.1", "Elteno", "elteno", "secret"));
                Console.WriteLine("  server only:     " + ConnectionHelper.GetConnectionString(provider, "127.0.0.1", "Elteno", null, null));
                Console.WriteLine("  neither:         " + ConnectionHelper.GetConnectionString(provider, null, "Elteno", null, null));
            }
        }
    }
}
