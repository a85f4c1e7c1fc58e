using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class AssetProjectTests
    {
        private static ProjectS NewProject()
        {
            var project = new ProjectS { Name = "机房布线", CorSId = 1, OrderNO = "XM0001", OrderDateTime = DateTime.Now };
            project.ProductSList.Add(new ProductSInProjectS { ProductSId = -1, _Sum = 120 });
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.Insert());
            return project;
        }

        private static ScheduleInProjectS NewTask(ProjectS project, string name)
        {
            var task = new ScheduleInProjectS { ProjectSId = project.Id, ScheduleId = 1, OperatorerSId = "1", Name = name };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, task.Insert());
            return task;
        }

        [Fact]
        public void CarTripIsPlannedAndItsReturnMileageKept()
        {
            TestDb.Open();
            var car = new CarS { Name = "粤A12345" };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, car.Insert());
            var plan = new CarDriveS { CarSId = car.Id, OperatorerSId = 1, MileageStart = 100, DatePlan = DateTime.Now.AddDays(1) };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, plan.Insert());
            Assert.Equal(CarS.EnumEnable.Plan, CarS.GetObject(car.Id).Enable);

            var trip = new CarDriveS { CarSId = car.Id, OperatorerSId = 1, MileageStart = 100, Enable = CarDriveS.EnumEnable.发车 };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, trip.Insert());
            trip.DateEnd = DateTime.Now;
            trip._MileageEnd = 250;
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, trip.Update(DataTableS.EnumUpdate.Mileage_DateEnd));

            var back = CarDriveS.GetList(null, null, CarDriveS.EnumEnable.结束).Single();
            Assert.Equal(250, back._MileageEnd);
            Assert.NotNull(back.DateEnd);
            Assert.Equal("粤A12345", back._CarName);
            Assert.Equal(CarS.EnumEnable.Init, CarS.GetObject(car.Id).Enable);
        }

        [Fact]
        public void AuditedFuelRecordBooksItsPaymentOnce()
        {
            TestDb.Open();
            var car = new CarS { Name = "粤B54321" };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, car.Insert());
            var oil = new CarOilS { CarSId = car.Id, CorSId = 1, Money = 320.5, OrderNO = "YP0001" };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, oil.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, CarOilS.GetList(null, null).Single().ShenHe());

            var pay = PayS.GetObjectByRelatedOrderNO("YP0001");
            Assert.Equal(PayS.EnumFlag.付款单, pay.Flag);
            Assert.Equal(320.5, pay.Money);
            Assert.Equal(1L, CarOilS.GetList(null, null).Single().Enable);
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据, oil.ShenHe());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, CarOilS.GetList(null, null).Single().ShenHe());
            Assert.Equal(1L, (long)SQLdata.ExecuteScalar("select count(*) from PayS where RelatedOrderNO=@p0", new object[] { "YP0001" }));
        }

        [Fact]
        public void FirstBuildingOfANewDatabaseIsListed()
        {
            TestDb.Open();
            Assert.Empty(HouseS.GetList(HouseS.EnumEnable.未删除));
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new HouseS { Name = "一号楼", Floor = 2 }.Insert());
            Assert.Equal(2L, HouseS.GetList(HouseS.EnumEnable.未删除).Single().Floor);
        }

        [Fact]
        public void AccidentRecordPutsTheCarInRepairButAnInsuranceRecordDoesNot()
        {
            TestDb.Open();
            var car = new CarS { Name = "粤A12345" };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, car.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.发票号码验证失败, new CarHealthS { CarSId = car.Id, Flag = CarHealthS.EnumFlag.事故赔偿 }.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new CarHealthS { CarSId = car.Id, Flag = CarHealthS.EnumFlag.事故赔偿, OrderNO = "FP1" }.Insert());
            Assert.Equal(CarS.EnumEnable.Repair, CarS.GetObject(car.Id).Enable);
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new CarHealthS { CarSId = car.Id, Flag = CarHealthS.EnumFlag.保险, OrderNO = "FP2" }.Insert());
            Assert.Equal(CarS.EnumEnable.Init, CarS.GetObject(car.Id).Enable);
        }

        [Fact]
        public void RoomsOfAHouseAreListedByFloor()
        {
            TestDb.Open();
            var house = new HouseS { Name = "一号楼", Floor = 3 };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, house.Insert());
            foreach (var room in new[] { Tuple.Create(2L, "202"), Tuple.Create(1L, "101"), Tuple.Create(2L, "201") })
                Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new RoomS { HouseSId = house.Id, FloorId = room.Item1, Name = room.Item2 }.Insert());

            Assert.Equal(new[] { "201", "202" }, RoomS.GetList(house.Id, 2, RoomS.EnumEnable.未删除).Select(r => r.Name));
            Assert.Equal(new[] { "101", "201", "202" }, RoomS.GetList(house.Id, null, RoomS.EnumEnable.未删除, RoomS.EnumEnable.自用).Select(r => r.Name));
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据字段验证不通过, new RoomS { HouseSId = house.Id, Name = "000" }.Insert());
        }

        [Fact]
        public void ProjectWithTaskAndFeedbackIsSavedAndReadBack()
        {
            TestDb.Open();
            var project = NewProject();
            NewTask(project, "布线");
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, new FeedbackInProjectS { ProjectSId = project.Id, OperatorerSId = "1", Name = "网络不通" }.Insert());

            var back = ProjectS.GetList(ProjectS.EnumEnable.正常开启, ProjectS.EnumEnable.已完工, ProjectS.EnumEnable.已验收).Single();
            Assert.Equal("机房布线", back.Name);
            Assert.Equal(120, back.ProductSList.Sum(p => p._Sum));
            Assert.Equal("布线", ScheduleInProjectS.GetList().Single(t => t.ProjectSId == project.Id).Name);
            Assert.Equal("网络不通", FeedbackInProjectS.GetList().Single(f => f.ProjectSId == project.Id).Name);
        }

        [Fact]
        public void PostedProjectCannotBeEdited()
        {
            TestDb.Open();
            var project = NewProject();
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.UpdateTo(ProjectS.EnumEnable.已完工));
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.UpdateTo(ProjectS.EnumEnable.已验收));
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.UpdateTo(ProjectS.EnumEnable.已结项));
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, project.Update());
            Assert.Empty(ProjectS.GetList(ProjectS.EnumEnable.正常开启, ProjectS.EnumEnable.已完工, ProjectS.EnumEnable.已验收));
        }

        [Fact]
        public void VoidedProjectVoidsItsOpenTasks()
        {
            TestDb.Open();
            var project = NewProject();
            NewTask(project, "布线");
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, NewTask(project, "验线").UpdateTo(ScheduleInProjectS.EnumEnable.完成));

            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, project.ZuoFei());
            Assert.Equal(DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改, project.Update());
            var tasks = ScheduleInProjectS.GetList();
            Assert.Equal(ScheduleInProjectS.EnumEnable.作废, tasks.Single(t => t.Name == "布线").Enable);
            Assert.Equal(ScheduleInProjectS.EnumEnable.完成, tasks.Single(t => t.Name == "验线").Enable);
        }

        [Fact]
        public void FinishedTaskOrFeedbackCannotBeEdited()
        {
            TestDb.Open();
            var project = NewProject();
            var task = NewTask(project, "布线");
            var stale = ScheduleInProjectS.GetList().Single();
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, task.UpdateTo(ScheduleInProjectS.EnumEnable.完成));
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, task.Update());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据, stale.Update());

            var feedback = new FeedbackInProjectS { ProjectSId = project.Id, OperatorerSId = "1", Name = "网络不通" };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, feedback.Insert());
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, feedback.UpdateTo(FeedbackInProjectS.EnumEnable.完成));
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, feedback.Update());
        }
    }
}
