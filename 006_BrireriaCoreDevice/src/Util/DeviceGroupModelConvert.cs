/*
 * Converts device groups between the DeviceGroupModel and the DeviceGroupModelEntity stored in the
 * database, field for field. Going to the database, a model whose Id is null or empty produces an
 * entity with Id left unset, while any other Id is carried over. The list overload applies the
 * same rule to each item and keeps the input order.
 */
using brireria.Core.Device.DAL.DBModel;
using brireria.Core.Device.Model.Device;

namespace brireria.Core.Device.Util
{
    public static class DeviceGroupModelConvert
    {
        /// <summary>
        /// Copies every group field, Id included, straight across with no checks; calling it on a
        /// null entity throws NullReferenceException at the first field read.
        /// </summary>
        public static DeviceGroupModel DeviceGroupModelByDB(this DeviceGroupModelEntity deviceGroupModelEntity)
        {
            return new DeviceGroupModel
            {
                Expand = deviceGroupModelEntity.Expand,
                Id = deviceGroupModelEntity.Id,
                OrderIndex = deviceGroupModelEntity.OrderIndex,
                Level = deviceGroupModelEntity.Level,
                Name = deviceGroupModelEntity.Name,
                Pid = deviceGroupModelEntity.Pid,
                GroupType = deviceGroupModelEntity.GroupType,
            };
        }

        public static DeviceGroupModelEntity DeviceGroupModelToDB(this DeviceGroupModel deviceGroupModel)
        {
            // Leaving Id out of the initializer means the entity keeps whatever value its own type
            // gives Id, so an empty Id in the model is never written as an explicit Id.
            if (string.IsNullOrEmpty(deviceGroupModel.Id))
            {
                return new DeviceGroupModelEntity
                {
                    Expand = deviceGroupModel.Expand,
                    OrderIndex = deviceGroupModel.OrderIndex,
                    Level = deviceGroupModel.Level,
                    Name = deviceGroupModel.Name,
                    Pid = deviceGroupModel.Pid,
                    GroupType = deviceGroupModel.GroupType,
                };
            }
            return new DeviceGroupModelEntity
            {
                Expand = deviceGroupModel.Expand,
                Id = deviceGroupModel.Id,
                OrderIndex = deviceGroupModel.OrderIndex,
                Level = deviceGroupModel.Level,
                Name = deviceGroupModel.Name,
                Pid = deviceGroupModel.Pid,
                GroupType = deviceGroupModel.GroupType,
            };
        }

        public static List<DeviceGroupModelEntity> DeviceGroupModelToDB(this List<DeviceGroupModel> deviceGroupModelList)
        {
            // Null or empty input yields a new empty list instead of null, so callers can iterate
            // the result without a null check.
            if (deviceGroupModelList == null || !deviceGroupModelList.Any())
            {
                return new List<DeviceGroupModelEntity>();
            }

            var list = new List<DeviceGroupModelEntity>();
            foreach (var deviceGroupModel in deviceGroupModelList)
            {
                // Same Id rule as the single-item overload: for example, items with Ids "" and
                // "g1" become one entity with Id unset and one with Id "g1", in that order.
                if (string.IsNullOrEmpty(deviceGroupModel.Id))
                {
                    list.Add(new DeviceGroupModelEntity
                    {
                        Expand = deviceGroupModel.Expand,
                        OrderIndex = deviceGroupModel.OrderIndex,
                        Level = deviceGroupModel.Level,
                        Name = deviceGroupModel.Name,
                        Pid = deviceGroupModel.Pid,
                        GroupType = deviceGroupModel.GroupType,
                    });
                }
                else
                {
                    list.Add(new DeviceGroupModelEntity
                    {
                        Expand = deviceGroupModel.Expand,
                        Id = deviceGroupModel.Id,
                        OrderIndex = deviceGroupModel.OrderIndex,
                        Level = deviceGroupModel.Level,
                        Name = deviceGroupModel.Name,
                        Pid = deviceGroupModel.Pid,
                        GroupType = deviceGroupModel.GroupType,
                    });
                }
            }
            return list;
        }
    }
}
