using System.Collections.Generic;

namespace HouseS
{
    /// <summary>
    /// 楼层树的节点：楼（RoomSId 为 null，列出全部楼层的房间）或楼层（RoomSId 为层号）。
    /// </summary>
    public class TempClass
    {
        public string Name { get; set; }
        public long HouseSId { get; set; }
        public long? RoomSId { get; set; }
        public List<TempClass> SubItems { get; } = new List<TempClass>();
    }
}
