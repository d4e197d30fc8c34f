using Wup.Jce;

namespace GalnoRel
{
    // _<structure name="PrimaryProtocol">
    public class PrimaryProtocol : JceStruct
    {
        //<property type="int" name="iUrl" tag="0" required="false" default="0" hungarian="i"/>
        public int iUrl { get; set; } = 0;
        //<property type="string" name="sSecPck" tag="1" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sSecPck { get; set; } = "";
        //<property type="vector_of_int8" name="vData" tag="2" required="false" default="null" hungarian="v"/>
        public System.Collections.Generic.List<byte>? vData { get; set; } = null;
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            // Tag numbers are the wire contract with the host. Reads and writes must use the same
            // tag for each field, and a tag must never be reused for a different type. Otherwise
            // the peer reads the wrong field or fails to decode.
            _os.Write(iUrl, 0);
            // The trailing false marks the string field as not required. This matches the
            // required="false" attribute in the schema comment above.
            _os.Write(sSecPck, 1, false);
            _os.Write(vData, 2);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            // Every field is read as optional. If a tag is absent, the value already in the
            // property is returned, so a missing field keeps the initializer default rather than
            // throwing.
            iUrl = _is.Read(iUrl, 0, false);
            sSecPck = _is.Read(sSecPck, 1, false);
            // A missing vData tag leaves the property null rather than an empty list, so callers
            // must handle null before touching the payload bytes.
            vData = _is.Read<System.Collections.Generic.List<byte>?>(vData, 2, false);
        }
        //</read>
    }
    //</structure>

    //_<structure name="ReserveProtocol">
    public class ReserveProtocol : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            // This message carries only tag 0. Any new field must take tag 1 or higher so older
            // peers can skip it.
            _os.Write(iReserve, 0);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            iReserve = _is.Read(iReserve, 0, false);
        }
        //</read>
    }
    //</structure>

    //_<structure name="SwitchProtocol">
    public class SwitchProtocol : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<property type="string" name="strPath" tag="1" required="false" default="&quot;&quot;" hungarian="str"/>
        public string strPath { get; set; } = "";
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            _os.Write(iReserve, 0);
            // strPath goes under tag 1 after iReserve. SwitchProtocol and RefreshDesignProtocol
            // share this tag 0/1 layout, so their first two fields decode the same way.
            _os.Write(strPath, 1, false);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            iReserve = _is.Read(iReserve, 0, false);
            strPath = _is.Read(strPath, 1, false);
        }
        //</read>
    }

    //</structure>

    //_<structure name="RefreshDesignProtocol">
    public class RefreshDesignProtocol : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<property type="string" name="strPath" tag="1" required="false" default="&quot;&quot;" hungarian="str"/>
        public string strPath { get; set; } = "";
        //<property type="string" name="author" tag="2" required="false" default="&quot;&quot;" hungarian="str"/>
        public string author { get; set; } = "";
        //<property type="string" name="email" tag="3" required="false" default="&quot;&quot;" hungarian="str"/>
        public string email { get; set; } = "";
        //<property type="string" name="sName" tag="4" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sName { get; set; } = "";
        //<property type="string" name="sDesc" tag="5" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sDesc { get; set; } = "";
        //<property type="string" name="sEffectName" tag="6" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sEffectName { get; set; } = "";
        //<property type="int" name="iEffectType" tag="7" required="false" default="0" hungarian="i"/>
        public int iEffectType { get; set; } = 0;
        //<property type="string" name="sConfigFile" tag="8" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sConfigFile { get; set; } = "";
        //<property type="string" name="sThumbFile" tag="9" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sThumbFile { get; set; } = "";
        //<property type="long" name="lCreatTime" tag="10" required="false" default="0" hungarian="l"/>
        public long lCreatTime { get; set; } = 0;
        //<property type="string" name="sEffectExPath" tag="11" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sEffectExPath { get; set; } = "";
        //<property type="string" name="sDesignRatio" tag="12" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sDesignRatio { get; set; } = "";
        //<property type="bool" name="bSavePlugin" tag="13" required="false" default="false" hungarian="b"/>
        public bool bSavePlugin { get; set; } = false;
        //<property type="string" name="sGroup" tag="14" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sGroup { get; set; } = "";
        //<property type="int" name="iEnergyLevel" tag="15" required="false" default="3" hungarian="i"/>
        public int iEnergyLevel { get; set; } = 3;
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            // Fields are written in ascending tag order, 0 through 15. Readers below follow the
            // same order. Keeping both sequences sorted by tag avoids skipping and lookahead in
            // the stream.
            _os.Write(iReserve, 0);
            _os.Write(strPath, 1, false);
            _os.Write(author, 2, false);
            _os.Write(email, 3, false);
            _os.Write(sName, 4, false);
            _os.Write(sDesc, 5, false);
            _os.Write(sEffectName, 6, false);
            _os.Write(iEffectType, 7);
            _os.Write(sConfigFile, 8, false);
            _os.Write(sThumbFile, 9, false);
            // lCreatTime is a long under tag 10. Changing its type to int would break decoding of
            // values already sent as long.
            _os.Write(lCreatTime, 10);
            _os.Write(sEffectExPath, 11, false);
            _os.Write(sDesignRatio, 12, false);
            // bSavePlugin defaults to false, so an omitted tag 13 means the plugin is not saved.
            _os.Write(bSavePlugin, 13);
            _os.Write(sGroup, 14, false);
            // iEnergyLevel defaults to 3, not 0. A sender that never sets it still transmits 3,
            // and a reader whose stream lacks tag 15 keeps 3 as well.
            _os.Write(iEnergyLevel, 15);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            iReserve = _is.Read(iReserve, 0, false);
            strPath = _is.Read(strPath, 1, false);
            author = _is.Read(author, 2, false);
            email = _is.Read(email, 3, false);
            sName = _is.Read(sName, 4, false);
            sDesc = _is.Read(sDesc, 5, false);
            sEffectName = _is.Read(sEffectName, 6, false);
            iEffectType = _is.Read(iEffectType, 7, false);
            sConfigFile = _is.Read(sConfigFile, 8, false);
            sThumbFile = _is.Read(sThumbFile, 9, false);
            lCreatTime = _is.Read(lCreatTime, 10, false);
            sEffectExPath = _is.Read(sEffectExPath, 11, false);
            sDesignRatio = _is.Read(sDesignRatio, 12, false);
            bSavePlugin = _is.Read(bSavePlugin, 13, false);
            sGroup = _is.Read(sGroup, 14, false);
            // Reading passes the current value as the fallback. On a freshly built instance, a
            // stream that stops after tag 14 leaves iEnergyLevel at 3.
            iEnergyLevel = _is.Read(iEnergyLevel, 15, false);
        }
        //</read>
    }
    //</structure>

    //_<structure name="PluginLoadInfo">
    public class PluginLoadInfo : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<property type="string" name="sKey" tag="1" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sKey { get; set; } = "";
        //<property type="string" name="sPath" tag="2" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sPath { get; set; } = "";
        //<property type="string" name="sCommand" tag="3" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sCommand { get; set; } = "";
        //<property type="bool" name="bPowerOn" tag="4" required="false" default="true" hungarian="b"/>
        public bool bPowerOn { get; set; } = true;
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            _os.Write(iReserve, 0);
            _os.Write(sKey, 1, false);
            _os.Write(sPath, 2, false);
            _os.Write(sCommand, 3, false);
            // bPowerOn defaults to true. A stream without tag 4 therefore yields true, and a
            // reader must not treat absence as off.
            _os.Write(bPowerOn, 4);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            iReserve = _is.Read(iReserve, 0, false);
            sKey = _is.Read(sKey, 1, false);
            sPath = _is.Read(sPath, 2, false);
            sCommand = _is.Read(sCommand, 3, false);
            // The read falls back to the property's current value, which is true on a new
            // instance, when tag 4 is missing.
            bPowerOn = _is.Read(bPowerOn, 4, false);
        }
        //</read>
    }
    //</structure>

    //_<structure name="PluginShowConfig">
    public class PluginShowConfig : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<property type="string" name="sKey" tag="1" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sKey { get; set; } = "";
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            // PluginShowConfig, PluginSwitchConfig and PluginLoadInfo all put sKey at tag 1.
            // RefreshPluginGroup places sKey at tag 2 because iStaus takes tag 1.
            _os.Write(iReserve, 0);
            _os.Write(sKey, 1, false);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            iReserve = _is.Read(iReserve, 0, false);
            sKey = _is.Read(sKey, 1, false);
        }
        //</read>
    }
    //</structure>

    //_<structure name="PluginSwitchConfig">
    public class PluginSwitchConfig : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<property type="string" name="sKey" tag="1" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sKey { get; set; } = "";
        //<property type="string" name="sInfo" tag="2" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sInfo { get; set; } = "";
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            _os.Write(iReserve, 0);
            // sInfo is tag 2 here but tag 4 in RefreshPluginGroup. Tags are scoped to each struct,
            // not shared across messages.
            _os.Write(sKey, 1, false);
            _os.Write(sInfo, 2, false);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            iReserve = _is.Read(iReserve, 0, false);
            sKey = _is.Read(sKey, 1, false);
            sInfo = _is.Read(sInfo, 2, false);
        }
        //</read>
    }
    //</structure>

    //_<structure name="RefreshPluginGroup">
    public class RefreshPluginGroup : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<property type="int" name="iStaus" tag="1" required="false" default="0" hungarian="i"/>
        public int iStaus { get; set; } = 0;
        //<property type="string" name="sKey" tag="2" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sKey { get; set; } = "";
        //<property type="string" name="sPath" tag="3" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sPath { get; set; } = "";
        //<property type="string" name="sInfo" tag="4" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sInfo { get; set; } = "";
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            _os.Write(iReserve, 0);
            // iStaus sits at tag 1 here. Its values are not interpreted in this struct, so it is
            // carried as a plain int with default 0.
            _os.Write(iStaus, 1);
            _os.Write(sKey, 2, false);
            _os.Write(sPath, 3, false);
            _os.Write(sInfo, 4, false);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            // Field order in reads mirrors WriteTo. Adding a field means appending a new highest
            // tag to both methods together.
            iReserve = _is.Read(iReserve, 0, false);
            iStaus = _is.Read(iStaus, 1, false);
            sKey = _is.Read(sKey, 2, false);
            sPath = _is.Read(sPath, 3, false);
            sInfo = _is.Read(sInfo, 4, false);
        }
        //</read>
    }
    //</structure>

    //_<structure name="SavePluginGroup">
    public class SavePluginGroup : JceStruct
    {
        //<property type="int" name="iReserve" tag="0" required="false" default="0" hungarian="i"/>
        public int iReserve { get; set; } = 0;
        //<property type="string" name="sKey" tag="1" required="false" default="&quot;&quot;" hungarian="s"/>
        public string sKey { get; set; } = "";
        //<write>
        public override void WriteTo(JceOutputStream _os)
        {
            _os.Write(iReserve, 0);
            _os.Write(sKey, 1, false);
        }
        //</write>

        //<read>
        public override void ReadFrom(JceInputStream _is)
        {
            iReserve = _is.Read(iReserve, 0, false);
            sKey = _is.Read(sKey, 1, false);
        }
        //</read>
    }
    //</structure>

    // Packet codes carried in PrimaryProtocol.iUrl.
    public enum PrimaryPackType
    {
        Connected,
        Config,
        ShowDesign,
        SaveConfig,
        SwitchEffect,
        PluginLoad,
        PluginConfig,
        PluginSwitch,
        SavePluginGroup,
        LoadedSuccend,
        RefreshDesign,
        RefreshPluginGroup,
    }
}
