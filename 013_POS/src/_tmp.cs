namespace POS {
 public class MainWindow : System.Windows.Window { public System.Collections.Generic.List<TempleteDefine> AllTemplete{get;set;} public void Init(){} public void ChangedPayMode(){} public void CloseThis(){} public void LogOff(bool c){} }
 public class SelectObject : System.Windows.Window { public enum EnumType{商品,会员} public void Init(EnumType t, System.Collections.IList l){} public ELLADOR.Data.Table.ProductS Product; public ELLADOR.Data.Table.CorS CorS; }
 public class PosLed { public void Open(){} public void Sum(string s){} public void Get(string s){} public void OddChange(string s){} public void Close(){} }
}
