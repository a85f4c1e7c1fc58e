/*
 * Runs the field checks done before each kind of record is saved. Each VerificationRequiredFields
 * overload takes one entity type and returns the first failing DataTableS.EnumDatabaseStatus, or
 * 操作成功 when every check passes; because the checks return early, their order decides which status
 * the caller sees. Most overloads that take oldEnableId start with EnableIsChanged, which compares
 * the stored Enable value with the one the caller read earlier, so edits made meanwhile by another
 * user are rejected. A few overloads query the database for duplicate codes, putting values
 * through EscapeSql before concatenating them into LIKE patterns. Some overloads also change
 * state: the StoreS path can update the StoreS table, and the PayS and CorS paths change flags on
 * the object passed in.
 */
using System;
using System.Linq;
using System.Windows;
using ELLADOR.Data.Table;
namespace ELLADOR.Data.Table
{
    /// <summary>
    /// Validate
    /// </summary>
    internal sealed class Validate
    {
        /// <summary>
        /// Returns false without querying when id is -1. Otherwise it selects Enable from the row
        /// whose Id and Enable both match. A null scalar means no such row exists, so the row is
        /// gone or its Enable now differs, and true is returned. Example: id 5 and enableId 2 while
        /// the stored Enable is 3; no row matches, the scalar is null, and the result is true.
        /// tableName and both numbers are concatenated directly into the SQL text.
        /// </summary>
        internal static bool EnableIsChanged(string tableName, long id, long enableId)
        {
            return id == -1 ? false : SQLdata.ExecuteScalar("select Enable from " + tableName + " where Id=" + id + " and Enable=" + enableId) == null;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null stays null, and concatenating null into a string gives an empty
        /// pattern ''. Percent and underscore are left unchanged, so they still act as LIKE
        /// wildcards in the callers' patterns.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Store check: a name is always required. After that the Flag decides the path. The 仓库
        /// branch never fails but can write to the database through CheckIsDefault. Every other
        /// flag must have a ShopFlag that no other store already uses.
        /// </summary>
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(StoreS order)
        {
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            switch (order.Flag)
            {
                // CheckIsDefault runs its UPDATE at once, before the caller saves the record, and
                // it does not affect the returned status.
                case StoreS.EnumFlag.仓库: CheckIsDefault(order); break;
                // ShopFlagIsExist only tests for a match. A null or empty ShopFlag becomes the
                // pattern '', which matches rows whose ShopFlag is empty.
                default: { if (ShopFlagIsExist(order)) return DataTableS.EnumDatabaseStatus.连锁门店标识为空或已存在; } break;
            }
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// 只允许一个默认仓库
        /// </summary>
        /// <param name="order">要保存的仓库</param>
        static void CheckIsDefault(StoreS order)
        {
            // Only a store marked default clears the others. Saving a non-default store leaves the
            // existing default in place.
            if (order.IsDefault)
            {
                // Sets IsDefault to 0 on every row with Id above -1. The record being saved can
                // then be the single default once it is written.
                SQLdata.ExecuteNonQuery("UPDATE StoreS SET IsDefault=0 WHERE Id>-1");
            }
        }

        private static bool ShopFlagIsExist(StoreS order)
        {
            // Looks for another row with Flag=1 and the same ShopFlag. The record's own Id is
            // excluded through parameter @p0, so re-saving a store does not match itself. A
            // non-null scalar means a conflicting row exists, and true is returned.
            return SQLdata.ExecuteScalar("select Id from StoreS where Flag=1 and ShopFlag like '" + EscapeSql(order.ShopFlag) + "' and Id<>@p0", new object[] { order.Id }) != null;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(ItDbS order, long oldEnableId)
        {
            // The concurrency check comes first, so a stale row is reported before any field
            // problem.
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrWhiteSpace(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            // An empty Code and a taken Code share the same status, 编号已存在或为空.
            if (string.IsNullOrEmpty(order.Code))
            {
                return DataTableS.EnumDatabaseStatus.编号已存在或为空;
            }
            else
            {
                // The LIKE pattern has no wildcard added, so it finds rows whose Code matches the
                // escaped text itself. Only the Id is compared below.
                var data = SQLdata.GetDataRow("select Id,Code from ItDbS where Code like '" + EscapeSql(order.Code) + "'", "Id", true);
                if (data != null)
                {
                    // A match is allowed only when it is the row being saved. Example: saving Id 7
                    // with Code A1 passes if the found row is Id 7 and fails if it is Id 3. The
                    // unboxing cast requires the Id column to come back as a long.
                    if ((long)data["Id"] != order.Id) return DataTableS.EnumDatabaseStatus.编号已存在或为空;
                }
            }
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// Product check. Name, group and unit are required, and -1 marks a group or unit that has
        /// not been chosen.
        /// </summary>
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(ProductS order)
        {
            if (string.IsNullOrWhiteSpace(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            if (order.GroupSId == -1) return DataTableS.EnumDatabaseStatus.类别不能为空;
            if (order.UnitId == -1) return DataTableS.EnumDatabaseStatus.单位不能为空;
            // For a product with IsWuLiao set, the bill-of-materials list must have at least one
            // line. When the product's Flag is 可采购 or 0, no line in that list may carry the 免库存
            // flag.
            if (order.IsWuLiao)
            {
                if (order._WuLiaoQingDan == null || order._WuLiaoQingDan.Count == 0) return DataTableS.EnumDatabaseStatus.物料清单明细不能为空;
                // The literal 0 converts implicitly to the enum, so an unset Flag is treated like
                // 可采购. FirstOrDefault returning non-null means at least one 免库存 line was found.
                if ((order.Flag == ProductS.EnumFlag.可采购 || order.Flag == 0) && order._WuLiaoQingDan.FirstOrDefault(f => f.Flag == ProductS.EnumFlag.免库存) != null)
                    return DataTableS.EnumDatabaseStatus.可采购的物料清单不能包含免库存商品;
            }
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(WeiBaoS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // Counts WeiBaoS rows with the same OrderNO whose Enable is not 评估. The count is
            // compared as text with "0", so any nonzero count fails. This query runs before the
            // empty-OrderNO check below.
            if (SQLdata.ExecuteScalar("select count(*) from WeiBaoS  where OrderNO like '" + EscapeSql(order.OrderNO) + "' and Enable<>" + (long)WeiBaoS.EnumEnable.评估).ToString() != "0")
                return DataTableS.EnumDatabaseStatus.编号已存在或为空;
            if (string.IsNullOrEmpty(order.OrderNO)) return DataTableS.EnumDatabaseStatus.编号已存在或为空;
            // The end date must be strictly later than the start. Equal dates fail here, while the
            // ProjectS check further down lets equal dates pass.
            if (order.EndDateTime <= order.StartDateTime) return DataTableS.EnumDatabaseStatus.结束日期不能小于等于开始日期;
            // Records in 合同生效 or 合同终止 are locked, with separate statuses for each. After these,
            // customer, operator and service level must each be chosen, where -1 means none.
            if (order.Enable == WeiBaoS.EnumEnable.合同生效) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.Enable == WeiBaoS.EnumEnable.合同终止) return DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改;
            if(order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            if(order.OperaterId == -1) return DataTableS.EnumDatabaseStatus.经办人验证失败;
            if(order.UniqueSId == -1) return DataTableS.EnumDatabaseStatus.服务级别验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(StoreOrderS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // Only the 审核 state locks a store order here.
            if (order.Enable == StoreOrderS.EnumEnable.审核) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            // Detail lines may be empty only when RelatedOrderNO is set. Example: RelatedOrderNO
            // empty and 0 lines fails; RelatedOrderNO filled and 0 lines passes.
            if (string.IsNullOrEmpty(order.RelatedOrderNO) && order.ProductSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(AllocationS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // Uses >=, so 审核 and every enum value numerically above it count as locked.
            if (order.Enable >= AllocationS.EnumEnable.审核) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.ProductSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            // Both stores must be chosen and must differ. Example: in 4 and out 4 fails, and so
            // does in -1 with any out.
            if (order.StoreSInId == -1 || order.StoreSOutId == -1 || order.StoreSInId == order.StoreSOutId) return DataTableS.EnumDatabaseStatus.仓库验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// This overload has no oldEnableId and no concurrency check. Only the detail lines and the
        /// store are checked.
        /// </summary>
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(AdjustAveragePriceS order)
        {
            if (order.ProductSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            if (order.StoreSId == -1) return DataTableS.EnumDatabaseStatus.仓库验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(PurchaseOrderS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // 入账, 审核 and 预付款 all lock the purchase order. 作废 is reported separately on the next
            // line.
            if (order.Enable == PurchaseOrderS.EnumEnable.入账 || order.Enable == PurchaseOrderS.EnumEnable.审核 || order.Enable == PurchaseOrderS.EnumEnable.预付款 ) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.Enable == PurchaseOrderS.EnumEnable.作废) return DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改;
            if (order.ProductSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            if (order.StoreSId == -1) return DataTableS.EnumDatabaseStatus.仓库验证失败;
            if (order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }
        /// <summary>
        /// Same order of checks as the purchase order, but without the store check.
        /// </summary>
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(SalesOrderS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (order.Enable == SalesOrderS.EnumEnable.入账 || order.Enable == SalesOrderS.EnumEnable.审核 || order.Enable == SalesOrderS.EnumEnable.预付款 ) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.Enable == SalesOrderS.EnumEnable.作废) return DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改;
            if (order.ProductSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            if (order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// POS orders have no concurrency check. The machine number is checked first, so an order
        /// missing both PosNO and lines reports 机器号验证失败.
        /// </summary>
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(PosOrderS order)
        {
            if (string.IsNullOrEmpty(order.PosNO)) return DataTableS.EnumDatabaseStatus.机器号验证失败;
            if (order.ProductSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            if (order.StoreSId == -1) return DataTableS.EnumDatabaseStatus.仓库验证失败;
            if (order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(CarOilS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;

            if (order.CarSId == -1) return DataTableS.EnumDatabaseStatus.车辆验证失败;
            // Only an exact zero fails, so negative amounts pass. The invoice number is carried in
            // OrderNO.
            if (order.Money == 0) return DataTableS.EnumDatabaseStatus.金额验证失败;
            if (string.IsNullOrEmpty(order.OrderNO)) return DataTableS.EnumDatabaseStatus.发票号码验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(CheckStoreS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;

            if (order.StoreSId == -1) return DataTableS.EnumDatabaseStatus.仓库验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(PayS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;

            // Only the two other-fee flags need detail lines and a payment method. Every other
            // flag passes straight through to the Advance step.
            switch (order.Flag)
            {
                case PayS.EnumFlag.其它费用收入单:
                case PayS.EnumFlag.其它费用支出单:
                    {
                        if (order._PayDetail.Count == 0)
                        {
                            return DataTableS.EnumDatabaseStatus.明细记录不能为空;
                        }
                        if (order.BankId == -1)
                        {
                            return DataTableS.EnumDatabaseStatus.支付方式验证失败;
                        }
                    }
                    break;
                default:
                    break;
            }
            // Runs only after all checks have passed. It clears UseInvoice on the caller's object
            // for advance payments while still returning success.
            if (order.Advance)
            {
                order.UseInvoice = false;
            }
            return DataTableS.EnumDatabaseStatus.操作成功;
        }
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(BankMoneyS order, long oldEnableId)
        {
            // There is no concurrency check here. Each transfer line is checked in turn and the
            // first line with the same bank on both sides fails. An empty list passes.
            foreach (var item in order._DetailText)
            {
                if (item.BankIdIn == item.BankIdOut)
                {
                    return DataTableS.EnumDatabaseStatus.转出银行与转入银行不可相同;
                }
            }
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(RepairS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // Records in either return state, 客户坏件取回 or 供应商坏件返回, are locked before the detail and
            // customer checks run.
            if (order.Enable == RepairS.EnumEnable.客户坏件取回 || order.Enable == RepairS.EnumEnable.供应商坏件返回) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.ProductInRepairSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            if (order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(CorS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            if (order.GroupSId == -1) return DataTableS.EnumDatabaseStatus.类别不能为空;

            // VipUsed is forced off for any flag other than 客户 and 客户和供应商, so the member checks
            // below run only for those two flags.
            if (order.Flag != CorS.EnumFlag.客户 && order.Flag != CorS.EnumFlag.客户和供应商) order.VipUsed = false;
            if (order.VipUsed)
            {
                // IsVipNOExist is called on the record itself with its own VipNO. A true result
                // fails with 会员卡号为空或者已存在.
                if (order.IsVipNOExist(order.VipNO)) return DataTableS.EnumDatabaseStatus.会员卡号为空或者已存在;
                if (order.VipUniqueSId == -1) return DataTableS.EnumDatabaseStatus.类别不能为空;
                // An expired membership does not fail validation. It only clears VipUsed on the
                // object, after the card number and member category have been checked.
                if (order.VipDateEnd < DateTime.Now) order.VipUsed = false;
                if(order.Flag == CorS.EnumFlag.供应商) return DataTableS.EnumDatabaseStatus.客商验证失败;
            }
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(PosS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
           
            if (order.StoreSId == -1) return DataTableS.EnumDatabaseStatus.仓库验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(UserS order, long oldEnableId)
        {
            // User check without a concurrency check. A group is required unless the flag is 客商.
            if (string.IsNullOrWhiteSpace(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            if (order.GroupSId == -1 && order.Flag != UserS.EnumFlag.客商) return DataTableS.EnumDatabaseStatus.类别不能为空;
            // Only 系统管理用户 and POS操作员 need a UserNO, and it must be unique. Other flags skip the
            // lookup.
            switch (order.Flag)
            {
                case UserS.EnumFlag.系统管理用户:
                case UserS.EnumFlag.POS操作员:
                    {
                        if (string.IsNullOrEmpty(order.UserNO)) return DataTableS.EnumDatabaseStatus.编号已存在或为空;
                        // Any existing row with the same UserNO is accepted only when its Id
                        // equals the user being saved, in the same way as the ItDbS code check.
                        var existingId = SQLdata.ExecuteScalar("select Id from UserS where UserNO like '" + EscapeSql(order.UserNO) + "'");
                        if (existingId != null)
                        {
                            if ((long)existingId != order.Id) return DataTableS.EnumDatabaseStatus.编号已存在或为空;
                        }
                    }
                    break;
            }
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(GroupS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrWhiteSpace(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// productsio 产品验证
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(ProductSIO order)
        {
            // Any negative ProductSId fails, not only -1. The status reported is 明细记录不能为空.
            if (order.ProductSId < 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        /// <summary>
        /// uniques 验证
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(UniqueS order, long oldEnableId)
        {
            //不可修改之系統資料
            if (order.Flag == UniqueS.EnumFlag.支付方式 && order.Name == "现金") return DataTableS.EnumDatabaseStatus.操作失败;
            // Every record other than the one excluded above passes; oldEnableId is not consulted.
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(WuLiuS order)
        {
            // There is no concurrency check here. Customer, related order number and order number
            // are checked in that order.
            if (order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            if (string.IsNullOrEmpty(order.RelatedOrderNO)) return DataTableS.EnumDatabaseStatus.缺乏相关联单据;
            if (string.IsNullOrEmpty(order.OrderNO)) return DataTableS.EnumDatabaseStatus.单号不能为空;
            // Anything other than 已发货 is rejected, so a logistics record passes only in that one
            // state.
            if (order.Enable != WuLiuS.EnumEnable.已发货) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(ScheduleS order, long oldEnableId)
        {
            // Always returns success, whatever the record holds.
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(CarHealthS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;

            if (order.CarSId == -1) return DataTableS.EnumDatabaseStatus.车辆验证失败;
            // The invoice number is read from OrderNO, as in the fuel record check.
            if (string.IsNullOrEmpty(order.OrderNO)) return DataTableS.EnumDatabaseStatus.发票号码验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(AfterSaleServiceS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // Only 作废 locks this record. The customer and fault description must be set.
            if (order.Enable == AfterSaleServiceS.EnumEnable.作废) return DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改;
            if (order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            if (string.IsNullOrEmpty(order.GuZhangMiaoShu)) return DataTableS.EnumDatabaseStatus.故障描述不能为空;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(CarS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(CarDriveS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // Here OperatorerSId is compared with -1. The two project-child overloads below treat
            // a field of the same name as a string.
            if (order.OperatorerSId == -1) return DataTableS.EnumDatabaseStatus.经办人验证失败;
            if (order.CarSId == -1) return DataTableS.EnumDatabaseStatus.车辆验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(ProjectS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // 已结项 and 已作废 lock a project. The remaining checks run only on open projects.
            if (order.Enable == ProjectS.EnumEnable.已结项) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.Enable == ProjectS.EnumEnable.已作废) return DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改;
            if (order.CorSId == -1) return DataTableS.EnumDatabaseStatus.客商验证失败;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            if (string.IsNullOrEmpty(order.OrderNO)) return DataTableS.EnumDatabaseStatus.编号已存在或为空;
            // Dates are compared only when both are non-null. The end date fails only when
            // strictly earlier, so a project starting and ending on the same day passes.
            if (order.StartDateTime != null && order.EndDateTime != null && order.EndDateTime < order.StartDateTime) return DataTableS.EnumDatabaseStatus.结束日期不能小于等于开始日期;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(ScheduleInProjectS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (order.Enable == ScheduleInProjectS.EnumEnable.完成) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.Enable == ScheduleInProjectS.EnumEnable.作废) return DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改;
            // Empty-string test for the operator, unlike the -1 test used in CarDriveS.
            if (string.IsNullOrEmpty(order.OperatorerSId)) return DataTableS.EnumDatabaseStatus.经办人验证失败;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            // Both the parent project and the schedule must be chosen. Either one being -1 fails.
            if (order.ProjectSId == -1 || order.ScheduleId == -1) return DataTableS.EnumDatabaseStatus.数据字段验证不通过;
            if (order.StartDateTime != null && order.EndDateTime != null && order.EndDateTime < order.StartDateTime) return DataTableS.EnumDatabaseStatus.结束日期不能小于等于开始日期;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(FeedbackInProjectS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (order.Enable == FeedbackInProjectS.EnumEnable.完成) return DataTableS.EnumDatabaseStatus.数据已入账_禁止操作;
            if (order.Enable == FeedbackInProjectS.EnumEnable.作废) return DataTableS.EnumDatabaseStatus.停用或作废单据禁止修改;
            // Same lock, operator and name checks as the schedule child above, but only the parent
            // project id is required.
            if (string.IsNullOrEmpty(order.OperatorerSId)) return DataTableS.EnumDatabaseStatus.经办人验证失败;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            if (order.ProjectSId == -1) return DataTableS.EnumDatabaseStatus.数据字段验证不通过;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(HouseS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(RoomS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            // The house must be chosen and floors count from 1. Example: FloorId 0 fails and
            // FloorId 1 passes.
            if (order.HouseSId == -1 || order.FloorId < 1) return DataTableS.EnumDatabaseStatus.数据字段验证不通过;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }
        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(CouponsS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            // The amount must be positive, so both zero and negative values fail.
            if (order.Money <= 0) return DataTableS.EnumDatabaseStatus.金额验证失败;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }

        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(PromotionS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            if (string.IsNullOrEmpty(order.Name)) return DataTableS.EnumDatabaseStatus.名称不能为空;
            // Name is checked before the order number, so a promotion missing both reports 名称不能为空.
            if (string.IsNullOrEmpty(order.OrderNO)) return DataTableS.EnumDatabaseStatus.单号不能为空;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }


        internal static DataTableS.EnumDatabaseStatus VerificationRequiredFields(PosRequestS order, long oldEnableId)
        {
            if (EnableIsChanged(order.TableName, order.Id, oldEnableId)) return DataTableS.EnumDatabaseStatus.数据行被其它用户修改_请重新加载数据;
            // A request needs at least one line and a ShopFlag. Unlike the store check, this does
            // not look for duplicate ShopFlag values.
            if(order.ProductSList.Count == 0) return DataTableS.EnumDatabaseStatus.明细记录不能为空;
            if (string.IsNullOrEmpty(order.ShopFlag)) return DataTableS.EnumDatabaseStatus.连锁门店标识为空或已存在;
            return DataTableS.EnumDatabaseStatus.操作成功;
        }
    }
}
