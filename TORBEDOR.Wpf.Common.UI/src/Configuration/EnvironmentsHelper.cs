using System.Linq;
using System.Text.RegularExpressions;
using TORBEDOR.Wpf.Common.UI.Configuration.Data;

namespace TORBEDOR.Wpf.Common.UI.Configuration
{
    /// <summary>
    /// Works on lists in place; the returned object is the same instance that was passed in.
    /// </summary>
    public static class EnvironmentsHelper
    {
        /// <summary>
        /// Captures the digits of a closing " - N", e.g. "Prod - 1 - 2" yields 2; with no match
        /// TryParse leaves 0.
        /// </summary>
        private static readonly Regex numberRegex = new Regex(@"(?<= - )\d+$");
        private static readonly Regex nameRegex = new Regex(@"^.+?(?=( - \d+)?$)");

        public static EnvironmentsData UpdatesEnvironments(
            EnvironmentsData environments,
            EnvironmentData environment, EnvironmentData oldEnvironmentData)
        {
            if (environments == null)
            {
                environments = new EnvironmentsData();
            }

            if (oldEnvironmentData != null)
            {
                // Matches by name. A missing name gives Find null, and Remove(null) just returns
                // false.
                var oldEnv = environments.Environments.Find(x => x.Name.Equals(oldEnvironmentData.Name));
                environments.Environments.Remove(oldEnv);
                return environments;
            }

            return environments;
        }

        public static EnvironmentsData SetDefaultEnvironment(EnvironmentsData environments,
            EnvironmentData environment = null)
        {
            if (environment == null)
            {
                if (environments?.Environments == null || environments.Environments.Count == 0)
                {
                    return environments;
                }

                var firstEnvironment = environments.Environments.FirstOrDefault();

                if (firstEnvironment == null || environments.Environments.Any(x => x.Default))
                {
                    return environments;
                }

                firstEnvironment.Default = true;
            }
            else
            {
                // The given environment becomes the only default if it is marked default, or if no
                // entry is default yet.
                if (environment.Default || environments.Environments.Count(x => x.Default) < 1)
                {
                    foreach (var env in environments.Environments)
                    {
                        env.Default = env.Name.Equals(environment.Name);
                    }
                }
            }

            return environments;
        }

        /// <summary>
        ///     Sorts environments by name
        /// </summary>
        /// <returns>Sorted envs</returns>
        public static EnvironmentsData SortEnvironmentsByName(EnvironmentsData environmentsData,
            bool defaultFirst = true)
        {
            // OrderBy uses CompareTo, which compares by Name.
            environmentsData.Environments = environmentsData.Environments.OrderBy(x => x).ToList();
            return defaultFirst ? MoveDefaultToFirst(environmentsData) : environmentsData;
        }

        /// <summary>
        ///     Swaps the default environment with the first one
        /// </summary>
        public static EnvironmentsData MoveDefaultToFirst(EnvironmentsData environmentsData)
        {
            if (environmentsData.Environments.Count > 0)
            {
                var environments = environmentsData.Environments;
                // The default and the first entry swap places, so the old first entry lands where
                // the default was and the rest keep their order.
                var defaultIndex = environments.FindIndex(x => x.Default);

                if (defaultIndex >= 0)
                {
                    var defaultEnvironment = environments[defaultIndex];
                    environments[defaultIndex] = environments[0];
                    environments[0] = defaultEnvironment;
                    environmentsData.Environments = environments;
                    return environmentsData;
                }
            }

            return environmentsData;
        }

        /// <summary>
        ///     Adds environment to environments and updates environment's name to be unique in environments
        /// </summary>
        public static EnvironmentsData AddToEnvironmentsWithUniqueName(
            EnvironmentsData environments,
            EnvironmentData envData)
        {
            // Identity uses internalID, so an entry never clashes with itself. numberRegex and nameRegex
            // split off the name's last " - N" suffix, so "Prod" becomes "Prod - 1", then "Prod - 2".
            while (environments.Environments.Any(x => !Equals(x, envData) && x.Name.Equals(envData.Name)))
            {
                var numberMatch = numberRegex.Match(envData.Name);
                var nameMatch = nameRegex.Match(envData.Name);

                int.TryParse(numberMatch.ToString(), out var number);
                number++;
                envData.Name = $"{nameMatch} - {number}";
            }

            environments.Environments.Add(envData);

            return environments;
        }

        /// <summary>
        ///     Deletes environment from environments and set first as default if none is left
        /// </summary>
        public static EnvironmentsData DeleteEnvironment(EnvironmentsData environments,
            EnvironmentData environmentData)
        {
            var environment = environments.Environments.Find(x => x.Name.Equals(environmentData.Name));
            environments.Environments.Remove(environment);

            SetDefaultEnvironment(environments);

            return environments;
        }
    }
}
