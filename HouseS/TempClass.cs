/*
 * A tree node for the house and floor list. SubItems is created with the node and cannot be
 * replaced, only filled.
 */
using System.Collections.Generic;

namespace HouseS
{
    /// <summary>
    /// 楼层树的节点：楼（FloorId 为 null，列出全部楼层的房间）或楼层（FloorId 为层号）。
    /// </summary>
    public class TempClass
    {
        public string Name { get; set; }
        public long HouseSId { get; set; }
        public long? FloorId { get; set; }
        public List<TempClass> SubItems { get; } = new List<TempClass>();
    }
}
