/*
 * Checks CarS vehicle records and their trip, fuel and repair records against the database that
 * TestDb.Open prepares. A planned trip sets the car's Enable to Plan. A started trip that is
 * closed with an end mileage and date is then listed as 结束, and the car returns to Init. Auditing
 * a fuel record books one PayS payment under its OrderNO and refuses any later audit. An accident
 * record needs an OrderNO and sets the car to Repair, while an insurance record sets it back to
 * Init.
 */
using System;
using System.Linq;
using ELLADOR.Data;
using ELLADOR.Data.Table;
using Xunit;

namespace DrateNo.Tests
{
    public class CarSTests
    {
        [Fact]
        public void CarTripIsPlannedAndItsReturnMileageKept()
        {
            TestDb.Open();
            var car = new CarS { Name = "粤A12345" };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, car.Insert());
            // A future DatePlan with no Enable set makes this the planning case, and inserting it
            // is what moves the car to Plan.
            var plan = new CarDriveS { CarSId = car.Id, OperatorerSId = 1, MileageStart = 100, DatePlan = DateTime.Now.AddDays(1) };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, plan.Insert());
            Assert.Equal(CarS.EnumEnable.Plan, CarS.GetObject(car.Id).Enable);

            var trip = new CarDriveS { CarSId = car.Id, OperatorerSId = 1, MileageStart = 100, Enable = CarDriveS.EnumEnable.发车 };
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, trip.Insert());
            trip.DateEnd = DateTime.Now;
            trip._MileageEnd = 250;
            // Mileage_DateEnd writes the DateEnd and _MileageEnd set above, and afterwards this
            // trip is the only row listed as 结束.
            Assert.Equal(DataTableS.EnumDatabaseStatus.操作成功, trip.Update(DataTableS.EnumUpdate.Mileage_DateEnd));

            var back = CarDriveS.GetList(null, null, CarDriveS.EnumEnable.结束).Single();
            Assert.Equal(250, back._MileageEnd);
            Assert.NotNull(back.DateEnd);
            Assert.Equal("粤A12345", back._CarName);
            // The car is Init again even though the earlier plan row still exists.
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
            // oil was read before the audit, so its ShenHe is refused as a row changed by another
            // user; a freshly read copy gets 数据已入账_禁止操作 instead.
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据, oil.ShenHe());
            Assert.Equal(DataTableS.EnumDatabaseStatus.数据已入账_禁止操作, CarOilS.GetList(null, null).Single().ShenHe());
            Assert.Equal(1L, (long)SQLdata.ExecuteScalar("select count(*) from PayS where RelatedOrderNO=@p0", new object[] { "YP0001" }));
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
    }
}
