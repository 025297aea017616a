// Part of the RacsHost stand-in: the access-control server's data context, with its sets in
// memory (no Entity Framework 6 database provider runs here on both x86 and Arm).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using Dratara.Racs.Domain.MainModule.Entities;
using Dratara.Racs.Infrastructure.Data.EF.CodeFirst;

namespace RacsHost
{
    public class InMemoryDbSet<T> : DbSet<T>, IQueryable<T> where T : class
    {
        private readonly ObservableCollection<T> _data;
        private readonly IQueryable<T> _query;

        public InMemoryDbSet(IEnumerable<T> items)
        {
            _data = new ObservableCollection<T>(items ?? Enumerable.Empty<T>());
            _query = _data.AsQueryable();
        }

        public override T Add(T entity)
        {
            _data.Add(entity);
            return entity;
        }

        public override ObservableCollection<T> Local => _data;

        /// <summary>
        /// Returns this same set, unlike Entity Framework 6, which returns a new query whose
        /// results the context does not track.
        /// </summary>
        public override DbQuery<T> AsNoTracking() => this;

        Type IQueryable.ElementType => _query.ElementType;
        Expression IQueryable.Expression => _query.Expression;
        IQueryProvider IQueryable.Provider => _query.Provider;
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => _data.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _data.GetEnumerator();
    }

    public class InMemoryRacsDataContext : IRacsDataContext
    {
        public class Data
        {
            public List<Floor> Floors { get; set; }
            public List<AccessCredential> Credentials { get; set; }
            public List<AccessCredentialRights> CredentialRights { get; set; }
            public List<AccessRights> Rights { get; set; }
            public List<AccessRule> Rules { get; set; }
            public List<Schedule> Schedules { get; set; }
        }

        public InMemoryRacsDataContext(Data data)
        {
            Floors = new InMemoryDbSet<Floor>(data.Floors);
            AccessCredentials = new InMemoryDbSet<AccessCredential>(data.Credentials);
            AccessCredentialRightses = new InMemoryDbSet<AccessCredentialRights>(data.CredentialRights);
            AccessRights = new InMemoryDbSet<AccessRights>(data.Rights);
            AccessRules = new InMemoryDbSet<AccessRule>(data.Rules);
            Schedules = new InMemoryDbSet<Schedule>(data.Schedules);
        }

        /// <summary>Reads a data file: floors, credentials, credentialRights, rights, rules, schedules.</summary>
        public static InMemoryRacsDataContext Load(string path) =>
            new InMemoryRacsDataContext(JsonSerializer.Deserialize<Data>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true }));

        public DbSet<Floor> Floors { get; }
        public DbSet<AccessCredential> AccessCredentials { get; }
        public DbSet<AccessCredentialRights> AccessCredentialRightses { get; }
        public DbSet<AccessRights> AccessRights { get; }
        public DbSet<AccessRule> AccessRules { get; }
        public DbSet<Schedule> Schedules { get; }
    }
}
