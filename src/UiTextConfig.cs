/*
 * Holds the interface's display texts as public fields with English defaults. BaseConfig supplies
 * one shared instance through Current, built by the parameterless constructor, so editing a field
 * there changes it for every reader.
 */
namespace Obsalin
{
    public class UiTextConfig : BaseConfig<UiTextConfig>
    {
        public string Options = "Options";
        public string Filters = "Filters";
        public string Login = "Login";
        public string Username = "Username";
        public string Password = "Password";
        public string IsSaveOnlyHasPhone = "Save only leads with a phone";
        public string Interval = "Intervals";
        public string GetList = "Get list";
        public string NextPage = "Next page";
        public string GetDetail = "Get detail";
        public string Seconds = "seconds";
        /// <summary>
        /// The tests use the |*| separator named here to join blocked patterns.
        /// </summary>
        public string FilterBlockedUrls = "Blocked addresses (separated by |*|)";
        public string ResetDefault = "Reset to default";
        public string PhoneInitial = "phone initials";
        public string Start = "Start";
        public string Stop = "Stop";
    }
}
