/*
 * Subclasses declare public static readonly instances, and GetAll reads them back by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixdalin.Alarms.Domain.SeedWork
{
    /// <summary>
    /// Base of the enumeration classes: a fixed set of static instances, equal by id.
    /// </summary>
    public abstract class Enumeration
    {
        protected Enumeration(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public static IEnumerable<T> GetAll<T>() where T : Enumeration => GetAll(typeof(T)).Cast<T>();

        /// <summary>
        /// DeclaredOnly limits the search to fields declared on the given type itself, and OfType
        /// drops any public static field that is not an Enumeration.
        /// </summary>
        public static IEnumerable<Enumeration> GetAll(Type type) =>
            type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(null))
                .OfType<Enumeration>();

        public override string ToString() => Name;

        /// <summary>
        /// Both type and id must match, so AlarmPriority.Low and AlarmCategory.Threat, each with id
        /// 1, are not equal.
        /// </summary>
        public override bool Equals(object obj) => obj is Enumeration other && other.GetType() == GetType() && other.Id == Id;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
