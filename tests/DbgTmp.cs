namespace Tests { public class DbgTmp { [Fact] public void Dbg() {
 var s = new WelmeVan.EffectService("dbg1"); s.Run(); System.Threading.Thread.Sleep(3000);
 var f = typeof(WelmeVan.EffectService).GetField("m_effectPipeServer", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(s);
 System.IO.File.WriteAllText("/tmp/dbg.txt", "server=" + (f==null?"null":"set"));
 try { var x = WelmeVan.MainVM.Instance; } catch (System.Exception e) { System.IO.File.AppendAllText("/tmp/dbg.txt", "\n"+e.ToString().Substring(0, 1500)); }
}}}
