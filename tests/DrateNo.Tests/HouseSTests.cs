/*
 * Checks that a first building, 一号楼, is listed with its floor count, that its rooms are listed by
 * floor in name order, and that a room without a floor is refused.
 */
using System;
using System.Linq;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class HouseSTests
    {
        /// <summary>房屋管理's 新建 saves the first building of a new database; its rooms are listed by floor.</summary>
        [Fact]
        public void FirstBuildingIsListedAndItsRoomsByFloor()
        {
            TestDb.Open();
            var house = new HouseS { Name = "一号楼", Floor = 3 };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, house.Insert());
            Assert.Equal(3L, HouseS.GetList(HouseS.EnumEnable.未删除).Single().Floor);
            // The rooms are inserted out of order (202, 101, 201), so the lists below show they
            // come back ordered rather than in insertion order.
            foreach (var room in new[] { Tuple.Create(2L, "202"), Tuple.Create(1L, "101"), Tuple.Create(2L, "201") })
                Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new RoomS { HouseSId = house.Id, FloorId = room.Item1, Name = room.Item2 }.Insert());

            Assert.Equal(new[] { "201", "202" }, RoomS.GetList(house.Id, 2, RoomS.EnumEnable.未删除).Select(r => r.Name));
            Assert.Equal(new[] { "101", "201", "202" }, RoomS.GetList(house.Id, null, RoomS.EnumEnable.未删除, RoomS.EnumEnable.自用).Select(r => r.Name));
            // No FloorId is set here, and the insert fails field validation.
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据字段验证不通过, new RoomS { HouseSId = house.Id, Name = "000" }.Insert());
        }
    }
}
