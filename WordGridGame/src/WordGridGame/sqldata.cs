using System;
using Microsoft.EntityFrameworkCore;

namespace WordGridGame {
    /// <summary>
    /// The game's database, PostgreSQL through EF Core; schema.sql beside this file makes it. The
    /// connection string is the WORDGRID_DATABASE environment variable, else the local server.
    /// </summary>
    public static class sqldata {

        public static ServiceTypes.SimpleDataContext GetDataContext() {
            return new ServiceTypes.SimpleDataContext();
        }

        public static class ServiceTypes {

            public class Players {
                public int Id { get; set; }
                public int UserId { get; set; }
                public string UserName { get; set; }
            }

            public class Games {
                public int Id { get; set; }
                public string Name { get; set; }
                public int GameState { get; set; }
                public int CurrentPlayerPosition { get; set; }
                public string Board { get; set; }
                public string TileBag { get; set; }
            }

            public class GamePlayers {
                public int GameId { get; set; }
                public int PlayerId { get; set; }
                public int Position { get; set; }
                public string Tiles { get; set; }
                public int Score { get; set; }
            }

            public class SimpleDataContext : DbContext {

                public DbSet<Players> Players { get; set; }
                public DbSet<Games> Games { get; set; }
                public DbSet<GamePlayers> GamePlayers { get; set; }

                public SimpleDataContext DataContext { get { return this; } }

                protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder) {
                    optionsBuilder.UseNpgsql(Environment.GetEnvironmentVariable("WORDGRID_DATABASE")
                        ?? "Host=localhost;Database=wordgrid;Username=wordgrid;Password=wordgrid");
                }

                /// <summary>
                /// The schema's names are unquoted, so PostgreSQL holds them in lower case.
                /// </summary>
                protected override void OnModelCreating(ModelBuilder modelBuilder) {
                    modelBuilder.Entity<GamePlayers>().HasKey(gamep => new { gamep.GameId, gamep.PlayerId });
                    foreach (var entity in modelBuilder.Model.GetEntityTypes()) {
                        entity.SetTableName(entity.GetTableName().ToLowerInvariant());
                        foreach (var property in entity.GetProperties()) {
                            property.SetColumnName(property.Name.ToLowerInvariant());
                        }
                    }
                }

                /// <summary>
                /// Sends {0}, {1} ... as parameters and returns the number of rows changed.
                /// </summary>
                public int ExecuteCommand(string command, params object[] parameters) {
                    return this.Database.ExecuteSqlRaw(command, parameters);
                }

                /// <summary>
                /// Seats the player in the game at that position, with an empty rack and no score.
                /// </summary>
                public int SpAddPlayerToGame(int? gameId, int? playerId, int? position) {
                    return this.Database.ExecuteSqlRaw("CALL spaddplayertogame({0}, {1}, {2})", gameId, playerId, position);
                }
            }
        }
    }
}
