// Stand-in for Tekla Structures' profile catalog (Tekla.Structures.Catalogs): I profiles from profiles.txt beside
// this assembly.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Tekla.Structures.Catalogs
{
    internal static class ProfileCatalog
    {
        private static Dictionary<string, Dictionary<string, double>> profiles;
        internal static string[] Columns;

        internal static Dictionary<string, double> Find(string profile)
        {
            if (profiles == null)
            {
                var lines = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(ProfileCatalog).Assembly.Location), "profiles.txt"));
                Columns = lines[1].TrimStart('#', ' ').Split('\t').Skip(1).ToArray();
                profiles = lines.Where(l => !l.StartsWith("#")).Select(l => l.Split('\t')).ToDictionary(
                    f => f[0], f => Columns.Select((c, i) => new { c, v = double.Parse(f[i + 1], CultureInfo.InvariantCulture) }).ToDictionary(p => p.c, p => p.v));
            }
            return profile != null && profiles.TryGetValue(profile.ToUpperInvariant(), out var found) ? found : null;
        }

        internal static bool Get(string profile, string property, ref double value)
        {
            var found = Find(profile);
            if (found == null || !found.TryGetValue(property, out var v))
                return false;
            value = v;
            return true;
        }
    }

    public class ProfileItem
    {
        public enum ProfileItemTypeEnum { PROFILE_UNKNOWN, PROFILE_I, PROFILE_PL }

        public ProfileItemTypeEnum ProfileItemType = ProfileItemTypeEnum.PROFILE_UNKNOWN;
        public ArrayList aProfileItemParameters = new ArrayList();
    }

    public class ProfileItemParameter
    {
        public string Property;
        public double Value;
    }

    public class LibraryProfileItem : ProfileItem
    {
        public string ProfileName;

        public bool Select(string name)
        {
            var found = ProfileCatalog.Find(name);
            if (found == null)
                return false;
            ProfileName = name;
            ProfileItemType = ProfileItemTypeEnum.PROFILE_I;
            aProfileItemParameters = new ArrayList(ProfileCatalog.Columns.Select(c => new ProfileItemParameter { Property = c, Value = found[c] }).ToList());
            return true;
        }
    }

    // Parametric profiles are the host's; none is known here.
    public class ParametricProfileItem : ProfileItem
    {
        public bool Select(string name) => false;
    }
}
