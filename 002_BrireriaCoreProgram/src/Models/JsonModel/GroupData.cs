/*
 * Holds a group of members and can relabel each group from resource text: UpdateKey takes a
 * group's first member that has a resource key, looks that key up through
 * ResourceDictionaryManager and stores the result in Key.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using System.Collections.ObjectModel;

namespace Brireria.Core.Program.Models.JsonModel
{
    /// <summary>
    /// 加载上传成员组
    /// </summary>
    public class GroupData : ViewModelBase
    {
        private string _key;

        /// <summary>
        /// 资源key
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { SetProperty(ref _key, value); }
        }


        /// <summary>
        /// 成员列表
        /// </summary>
        public ObservableCollection<MemberValue> Items { get; set; }


        /// <summary>
        /// 更新资源Key
        /// </summary>
        public static void UpdateKey(List<GroupData> groupDatas)
        {
            if (groupDatas == null) return;

            foreach (var groupData in groupDatas)
            {
                // Picks the first member whose TypeResourceKey is neither null nor empty, so
                // members with keys null, "" and "K" resolve to "K". A null Items list gives null
                // here, and that group is skipped.
                string resourceKey = groupData.Items?.ToList().FirstOrDefault(x => !string.IsNullOrEmpty(x.TypeResourceKey))?.TypeResourceKey;

                if (!string.IsNullOrEmpty(resourceKey))
                {
                    var resourceValue = ResourceDictionaryManager.GetResource(resourceKey);

                    // An empty lookup result leaves the previous Key as it was instead of clearing
                    // it.
                    if (!string.IsNullOrEmpty(resourceValue))
                    {
                        groupData.Key = resourceValue;
                    }
                }
            }
        }
    }
}
