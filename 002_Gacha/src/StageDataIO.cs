/*
 * Loads and saves a stage's layout as XML: base rules, camera, item boxes, enemy camps, enemies,
 * raid bosses with nested attack data, NPCs and event points. Read walks the document with a
 * forward-only XmlTextReader and a small state machine. At top level, a known tag appends a
 * default entry to the caller's list and switches state. Each child tag inside it is then parsed
 * into that list's last entry, until the matching end tag resets the state to None. Write emits
 * the same tags in a fixed order, and every tag it writes has a branch in Read. Both force the
 * invariant culture and restore the caller's culture in finally.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Threading;
using UnityEngine;
using System.Collections.Generic;

/// <summary>StageData読み書き</summary>
public class StageDataIO : MonoBehaviour
{
    /// <summary>XML 參照情報</summary>
    public static string xmlPath = "stagedata/";
    /// <summary>
    /// Static initialisers run once, in order, so this captures xmlPath's value at class
    /// initialisation; assigning xmlPath later leaves this path unchanged. Read, Write and
    /// CheckExistStageData all append a stage name and ".xml" to it. For example, stage 3 outside
    /// PvP gives Assets/AssetBundleResources/stagedata/Stage_3.xml. That is a relative path, so
    /// FileStream resolves it against the process's current directory.
    /// </summary>
    public static string xmlFullPath = "Assets/AssetBundleResources/" + xmlPath;

    /// <summary>Element種類</summary>
    private enum ElementType
    {
        /// <summary>
        /// None means the reader is between top-level entities, so the next element decides which
        /// list gets a new entry and which state follows. Every other value means child tags belong
        /// to the last entry of one particular list, or to the base or camera info.
        /// </summary>
        None,
        BaseInfo,
        Camera,
        EnemyCamp,
        Enemy,
        ItemBox,
        Npc,
        EventPoint,
        /// <summary>
        /// Raid is the state entered for the RaidBoss tag. State names and tag names need not
        /// match; only the strings tested in Read's branches tie a tag to a state.
        /// </summary>
        Raid
    };

    /// <summary>
    /// Parses an already loaded TextAsset instead of a file. It forwards to the main overload with
    /// stage id -1, which is never used there because a non-null _xml skips building a file path.
    /// If _xml is null here, the main overload instead tries to open the file named for stage -1,
    /// that is Stage_-1.xml or PvpStage_-1.xml under xmlFullPath.
    /// </summary>
    public static void Read(TextAsset _xml, bool _isPvp, ref StageCreater.StageBaseInfo _baseInfo, ref StageCreater.StageCameraInfo _cameraInfo, ref List<StageCreater.ItemBoxInfo> _itemBoxInfoList, ref List<StageCreater.EnemyCampInfo> _enemyCampInfoList, ref List<StageCreater.EnemyRoboInfo> _enemyInfoList, ref List<StageCreater.RaidRoboInfo> _raidInfoList, ref List<StageCreater.NpcRoboInfo> _npcInfoList, ref List<StageCreater.EventPointInfo> _pointInfoList, bool _isStageEditor = false)
    {
        Read(-1, _isPvp, ref _baseInfo, ref _cameraInfo, ref _itemBoxInfoList, ref _enemyCampInfoList, ref _enemyInfoList, ref _raidInfoList, ref _npcInfoList, ref _pointInfoList, _isStageEditor, _xml);
    }

    /// <summary>
    /// Fills the caller's objects from one stage document. The lists are only appended to, never
    /// cleared or reassigned, so a list that already holds entries keeps them and the parsed ones
    /// follow. _baseInfo and _cameraInfo get fields set only for tags that appear; other fields
    /// keep their previous values. No exception leaves this method: any failure ends parsing, is
    /// logged, and leaves everything filled so far in place. _isStageEditor only changes how a
    /// missing file is logged.
    /// </summary>
    public static void Read(int _stageId, bool _isPvp, ref StageCreater.StageBaseInfo _baseInfo, ref StageCreater.StageCameraInfo _cameraInfo, ref List<StageCreater.ItemBoxInfo> _itemBoxInfoList, ref List<StageCreater.EnemyCampInfo> _enemyCampInfoList, ref List<StageCreater.EnemyRoboInfo> _enemyInfoList, ref List<StageCreater.RaidRoboInfo> _raidInfoList, ref List<StageCreater.NpcRoboInfo> _npcInfoList, ref List<StageCreater.EventPointInfo> _pointInfoList, bool _isStageEditor = false, TextAsset _xml = null)
    {
        Debug.Log("StageData Read Start.");
        Debug.Log("---------------------");
        // float.Parse and int.Parse follow the thread's current culture. Under a culture that uses
        // '.' as a group separator, "1.5" can be read as 15. Switching to the invariant culture
        // makes "1.5" parse as 1.5 on every machine. The caller's culture is saved here and put
        // back in finally, so the thread is not left changed even when parsing throws.
        CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        try
        {
            // A non-null asset wins: its text is parsed from memory and _stageId plays no part.
            // Only when the asset is null is a file opened from disk.
            TextAsset textAsset = _xml;
            // Both possible sources are held in locals so that whichever one was opened can be
            // closed after the loop; the other stays null.
            StringReader stringReader = null;
            FileStream fs = null;
            XmlTextReader xmlTextReader = null;

            if (textAsset == null)
            {
                // The file name comes from GetStageNameString, the same helper Write uses, so a
                // stage saved by Write is found here under the same name.
                string stageName = GetStageNameString(_stageId, _isPvp);
                // FileMode.Open throws FileNotFoundException when the stage file is absent. The
                // first catch turns that into an error log, or into a warning in the stage editor.
                // Read then returns with every list and field untouched, because this open is the
                // first step that can fail.
                fs = new FileStream(xmlFullPath + stageName + ".xml", FileMode.Open, FileAccess.Read);
                xmlTextReader = new XmlTextReader(fs);
            }
            else
            {
                // The asset's text is wrapped in a StringReader so that the same XmlTextReader
                // code handles both the in-memory source and the file source.
                stringReader = new StringReader(textAsset.ToString());
                xmlTextReader = new XmlTextReader(stringReader);
            }
            // Without a resolver, the reader does not fetch external resources such as a DTD
            // referenced by the document.
            xmlTextReader.XmlResolver = null;
            // Parsing starts outside any entity. The root StageData tag itself leaves the state at
            // None, so the root's children reach the top-level dispatch one by one.
            ElementType elementType = ElementType.None;
            
            // Moves the reader onto the first node of the input so that the loop's EOF test and
            // the NodeType checks below have a current node to look at.
            xmlTextReader.Read();
            // Each pass handles the node under the cursor according to the current state. Branches
            // either consume nodes (Read, ReadElementString, Skip) or, when SkipUnknownNode meets
            // an end tag, leave the reader on that end tag for the next pass to recognise. The
            // loop ends once the last Read moves past the end of the input.
            while (!xmlTextReader.EOF)
            {
                switch (elementType)
                {
                    // Only element nodes matter at top level. The declaration, whitespace,
                    // comments and end tags, including </StageData> and the trailing comment that
                    // Write adds, all fall through to the single Read below.
                    case ElementType.None:
                        if (xmlTextReader.NodeType == XmlNodeType.Element)
                        {
                            // The root is accepted without action. Because the state stays None,
                            // the Read below steps into the root, and its children are examined
                            // here in turn.
                            if (xmlTextReader.IsStartElement("StageData"))
                            {
                                // 何もしない
                            }
                            else if (xmlTextReader.IsStartElement("BaseInfo"))
                            {
                                Debug.Log("BaseInfo ");
                                elementType = ElementType.BaseInfo;
                            }
                            else if (xmlTextReader.IsStartElement("Camera"))
                            {
                                Debug.Log("Camera ");
                                elementType = ElementType.Camera;
                            }
                            else if (xmlTextReader.IsStartElement("ItemBox"))
                            {
                                // The default entry is added before any child is read, because the
                                // ItemBox state writes every field into the list's last element.
                                // The logged Count is therefore this box's 1-based position,
                                // counting entries the caller's list already held.
                                _itemBoxInfoList.Add(new StageCreater.ItemBoxInfo());
                                Debug.Log("ItemBox " + _itemBoxInfoList.Count);
                                elementType = ElementType.ItemBox;
                            }
                            else if (xmlTextReader.IsStartElement("EnemyCamp"))
                            {
                                // Same append-then-fill pattern. With two camps already in the
                                // list, this adds a third at index 2, and every child tag up to
                                // </EnemyCamp> writes into index 2.
                                _enemyCampInfoList.Add(new StageCreater.EnemyCampInfo());
                                Debug.Log("EnemyCamp ");
                                elementType = ElementType.EnemyCamp;
                            }
                            else if (xmlTextReader.IsStartElement("Enemy"))
                            {
                                // The children of an Enemy add to collections such as aiList and
                                // patrolPointList without creating them. A fresh EnemyRoboInfo
                                // must therefore come with those collections already allocated.
                                _enemyInfoList.Add(new StageCreater.EnemyRoboInfo());
                                Debug.Log("Enemy " + _enemyInfoList.Count);
                                elementType = ElementType.Enemy;
                            }
                            else if (xmlTextReader.IsStartElement("RaidBoss"))
                            {
                                // The RaidBoss tag switches to the Raid state. The new entry
                                // receives flat fields and also nested AttackSet and AttackPattern
                                // blocks, whose collections are likewise appended to without being
                                // created here.
                                _raidInfoList.Add(new StageCreater.RaidRoboInfo());
                                Debug.Log("RaidBoss " + _raidInfoList.Count);
                                elementType = ElementType.Raid;
                            }
                            else if (xmlTextReader.IsStartElement("Npc"))
                            {
                                // NPC entries follow the same pattern, and their aiList is
                                // expected to exist on a freshly constructed NpcRoboInfo.
                                _npcInfoList.Add(new StageCreater.NpcRoboInfo());
                                Debug.Log("Npc " + _npcInfoList.Count);
                                elementType = ElementType.Npc;
                            }
                            else if (xmlTextReader.IsStartElement("EventPoint"))
                            {
                                // Event points are the simplest entity: an id, a position, a type
                                // and a radius.
                                _pointInfoList.Add(new StageCreater.EventPointInfo());
                                Debug.Log("EventPoint " + _pointInfoList.Count);
                                elementType = ElementType.EventPoint;
                            }
                            else
                            {
                                // An unrecognised top-level element is only logged. The state
                                // stays None and the Read below steps into that element, so its
                                // child elements come through this same check one by one.
                                Debug.LogError("Invalid Element : " + xmlTextReader.Name);
                            }
                        }
                        // Advances exactly one node. That single step is what lets the state
                        // machine enter the root and cross the whitespace between entities.
                        xmlTextReader.Read();
                        break;
                    case ElementType.BaseInfo:
                        // The end tag is tested on the raw current node, before any IsStartElement
                        // call. When the reader sits on whitespace just before </BaseInfo>, no
                        // branch matches: the IsStartElement calls move the reader onto the end
                        // tag, and SkipUnknownNode leaves it there. The next pass then takes this
                        // branch, steps past the end tag, and hands control back to the top-level
                        // dispatch.
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "BaseInfo")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("MapName"))
                        {
                            // ReadElementString requires a text-only element. It returns the text
                            // and leaves the reader after the closing tag, so the child is
                            // consumed without an explicit Read. An element containing child
                            // elements makes it throw XmlException, which ends the whole Read in
                            // the general catch.
                            string _mapName = xmlTextReader.ReadElementString("MapName");
                            _baseInfo.mapName = _mapName;
                            Debug.Log("->" + "MapName" + " : " + _mapName);
                        }
                        else if (xmlTextReader.IsStartElement("ClearType"))
                        {
                            string _clearType = xmlTextReader.ReadElementString("ClearType");
                            // Stored as the integer that Write emits. A cast from int to an enum
                            // does not check that the number names a defined member, so any
                            // integer in the file is kept as it is.
                            _baseInfo.stageClearType = (StageCreater.StageBaseInfo.StageClearType)int.Parse(_clearType);
                            Debug.Log("->" + "ClearType" + " : " + _clearType);
                        }
                        else if (xmlTextReader.IsStartElement("PlayerExp"))
                        {
                            string _playerExp = xmlTextReader.ReadElementString("PlayerExp");
                            // int.Parse rejects fractions and blank text. "1.0" or an empty
                            // PlayerExp element throws FormatException, which is caught at the
                            // bottom, so later BaseInfo fields and all later entities stay unread.
                            _baseInfo.playerExp = int.Parse(_playerExp);
                            Debug.Log("->" + "PlayerExp" + " : " + _playerExp);
                        }
                        else if (xmlTextReader.IsStartElement("PilotExp"))
                        {
                            string _pilotExp = xmlTextReader.ReadElementString("PilotExp");
                            _baseInfo.pilotExp = int.Parse(_pilotExp);
                            Debug.Log("->" + "PilotExp" + " : " + _pilotExp);
                        }
                        else if (xmlTextReader.IsStartElement("Money"))
                        {
                            string _money = xmlTextReader.ReadElementString("Money");
                            // Money in BaseInfo is a whole number. Values beyond int's range, such
                            // as 3000000000, throw OverflowException and end the read like any
                            // other parse failure.
                            _baseInfo.money = int.Parse(_money);
                            Debug.Log("->" + "Money" + " : " + _money);
                        }
                        else if (xmlTextReader.IsStartElement("StageTime"))
                        {
                            string _time = xmlTextReader.ReadElementString("StageTime");
                            // Parsed under the invariant culture set above, so "90.5" gives 90.5.
                            // Exponent forms such as "1E+07", which float.ToString produces for
                            // large values, are also accepted.
                            _baseInfo.stageTime = float.Parse(_time);
                            Debug.Log("->" + "StageTime" + " : " + _time);
                        }
                        else if (xmlTextReader.IsStartElement("StageMaxX"))
                        {
                            string _stageMax = xmlTextReader.ReadElementString("StageMaxX");
                            // The four bounds are read independently, in whatever order they
                            // appear. Nothing here compares a minimum with its maximum.
                            _baseInfo.stageMaxX = float.Parse(_stageMax);
                            Debug.Log("->" + "StageMaxX" + " : " + _stageMax);
                        }
                        else if (xmlTextReader.IsStartElement("StageMinX"))
                        {
                            string _stageMaxMin = xmlTextReader.ReadElementString("StageMinX");
                            _baseInfo.stageMinX = float.Parse(_stageMaxMin);
                            Debug.Log("->" + "StageMinX" + " : " + _stageMaxMin);
                        }
                        else if (xmlTextReader.IsStartElement("StageMaxZ"))
                        {
                            string _stageMaxZ = xmlTextReader.ReadElementString("StageMaxZ");
                            _baseInfo.stageMaxZ = float.Parse(_stageMaxZ);
                            Debug.Log("->" + "StageMaxZ" + " : " + _stageMaxZ);
                        }
                        else if (xmlTextReader.IsStartElement("StageMinZ"))
                        {
                            string _stageMaxMinZ = xmlTextReader.ReadElementString("StageMinZ");
                            _baseInfo.stageMinZ = float.Parse(_stageMaxMinZ);
                            Debug.Log("->" + "StageMinZ" + " : " + _stageMaxMinZ);
                        }
                        else
                        {
                            // Any other child, including one this parser has no branch for, is
                            // skipped together with its subtree. Files carrying extra fields
                            // therefore still load.
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                    case ElementType.Camera:
                        // PosX and PosY here are camera fields that share tag names with entity
                        // positions. The current state, not the tag, decides which object receives
                        // a value.
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "Camera")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("PosX"))
                        {
                            string _posX = xmlTextReader.ReadElementString("PosX");
                            _cameraInfo.posX = float.Parse(_posX);
                            Debug.Log("->" + "PosX" + " : " + _posX);
                        }
                        else if (xmlTextReader.IsStartElement("PosY"))
                        {
                            string _posY = xmlTextReader.ReadElementString("PosY");
                            _cameraInfo.posY = float.Parse(_posY);
                            Debug.Log("->" + "PosY" + " : " + _posY);
                        }
                        else if (xmlTextReader.IsStartElement("LookX"))
                        {
                            string _lookX = xmlTextReader.ReadElementString("LookX");
                            _cameraInfo.lookX = float.Parse(_lookX);
                            Debug.Log("->" + "LookX" + " : " + _lookX);
                        }
                        else if (xmlTextReader.IsStartElement("LookY"))
                        {
                            string _lookY = xmlTextReader.ReadElementString("LookY");
                            _cameraInfo.lookY = float.Parse(_lookY);
                            Debug.Log("->" + "LookY" + " : " + _lookY);
                        }
                        else
                        {
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                    case ElementType.ItemBox:
                        // This is the index of the last entry, Count - 1, recomputed on every
                        // pass. It is valid because the None state added an entry before switching
                        // here. With three boxes parsed so far, it is 2.
                        int itemBoxInfoListCount = _itemBoxInfoList.Count - 1;
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "ItemBox")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("PosX"))
                        {
                            string _posX = xmlTextReader.ReadElementString("PosX");
                            // Assigning a field through the list indexer compiles only because
                            // ItemBoxInfo is a reference type. For a struct element, the compiler
                            // would reject assigning to a member of the copy the indexer returns.
                            _itemBoxInfoList[itemBoxInfoListCount].posX = float.Parse(_posX);
                            Debug.Log("->" + "PosX" + " : " + _posX);
                        }
                        else if (xmlTextReader.IsStartElement("PosY"))
                        {
                            string _posY = xmlTextReader.ReadElementString("PosY");
                            _itemBoxInfoList[itemBoxInfoListCount].posY = float.Parse(_posY);
                            Debug.Log("->" + "PosY" + " : " + _posY);
                        }
                        else if (xmlTextReader.IsStartElement("Angle"))
                        {
                            string _angle = xmlTextReader.ReadElementString("Angle");
                            _itemBoxInfoList[itemBoxInfoListCount].angle = float.Parse(_angle);
                            Debug.Log("->" + "Angle" + " : " + _angle);
                        }
                        else if (xmlTextReader.IsStartElement("BoxType"))
                        {
                            string _boxType = xmlTextReader.ReadElementString("BoxType");
                            // The integer is cast to BattleItemBox.BoxType without a range check.
                            // Write emits the same enum as its integer value, so the two sides
                            // agree on whatever numbering that enum has.
                            _itemBoxInfoList[itemBoxInfoListCount].boxType = (BattleItemBox.BoxType)int.Parse(_boxType);
                            Debug.Log("->" + "BoxType" + " : " + _boxType);
                        }
                        else if (xmlTextReader.IsStartElement("GroupID"))
                        {
                            string _groupId = xmlTextReader.ReadElementString("GroupID");
                            // GroupID is stored as a plain integer. This parser does not check
                            // whether other boxes share the same group.
                            _itemBoxInfoList[itemBoxInfoListCount].groupId = int.Parse(_groupId);
                            Debug.Log("->" + "GroupID" + " : " + _groupId);
                        }
                        else if (xmlTextReader.IsStartElement("BoxType"))
                        {
                            string _boxType = xmlTextReader.ReadElementString("BoxType");
                            Debug.LogWarning("InvalidParam : ->" + "BoxType" + " : " + _boxType);
                        }
                        else if (xmlTextReader.IsStartElement("BoxID"))
                        {
                            // BoxID and the tags after it up to GroupWeight are recognised only so
                            // that they are consumed. Their text is read and logged as a warning,
                            // but no field of the box is set.
                            string _boxItemId = xmlTextReader.ReadElementString("BoxID");
                            Debug.LogWarning("->" + "InvalidParam : BoxID" + " : " + _boxItemId);
                        }
                        else if (xmlTextReader.IsStartElement("ItemTableID"))
                        {
                            string _itemTableId = xmlTextReader.ReadElementString("ItemTableID");
                            Debug.LogWarning("->" + "InvalidParam : ItemTableID" + " : " + _itemTableId);
                        }
                        else if (xmlTextReader.IsStartElement("Money"))
                        {
                            string _money = xmlTextReader.ReadElementString("Money");
                            Debug.LogWarning("->" + "InvalidParam : Money" + " : " + _money);
                        }
                        else if (xmlTextReader.IsStartElement("GroupID"))
                        {
                            string _groupID = xmlTextReader.ReadElementString("GroupID");
                            Debug.LogWarning("->" + "InvalidParam : GroupID" + " : " + _groupID);
                        }
                        else if (xmlTextReader.IsStartElement("Weight"))
                        {
                            string _weight = xmlTextReader.ReadElementString("Weight");
                            Debug.LogWarning("->" + "InvalidParam : Weight" + " : " + _weight);
                        }
                        else if (xmlTextReader.IsStartElement("GroupWeight"))
                        {
                            string _groupWeight = xmlTextReader.ReadElementString("GroupWeight");
                            Debug.LogWarning("->" + "InvalidParam : GroupWeight" + " : " + _groupWeight);
                        }
                        else if (xmlTextReader.IsStartElement("ClearFlag"))
                        {
                            string _clearFlag = xmlTextReader.ReadElementString("ClearFlag");
                            // Any positive integer counts as true: "1" or "2" set the flag, while
                            // "0" or "-1" clear it. Write only ever emits 1 or 0.
                            _itemBoxInfoList[itemBoxInfoListCount].clearFlag = (int.Parse(_clearFlag) > 0) ? true : false;
                            Debug.Log("->" + "ClearFlag" + " : " + _clearFlag);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceType"))
                        {
                            string _type = xmlTextReader.ReadElementString("ReinforceType");
                            // Item boxes use BattleItemBox's own ReinforceType and
                            // ReinforceCameraType enums. Enemies and NPCs use the enums of their
                            // own classes, so equal numbers are read against different types.
                            _itemBoxInfoList[itemBoxInfoListCount].reinforceType = (BattleItemBox.ReinforceType)int.Parse(_type);
                            Debug.Log("->" + "ReinforceType" + " : " + _type);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceValue"))
                        {
                            string _value = xmlTextReader.ReadElementString("ReinforceValue");
                            _itemBoxInfoList[itemBoxInfoListCount].reinforceValue = int.Parse(_value);
                            Debug.Log("->" + "ReinforceValue" + " : " + _value);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceCamera"))
                        {
                            string _type = xmlTextReader.ReadElementString("ReinforceCamera");
                            _itemBoxInfoList[itemBoxInfoListCount].reinforceCamera = (BattleItemBox.ReinforceCameraType)int.Parse(_type);
                            Debug.Log("->" + "ReinforceCamera" + " : " + _type);
                        }
                        else if (xmlTextReader.IsStartElement("Phase"))
                        {
                            string _phase = xmlTextReader.ReadElementString("Phase");
                            // Phase and AttachEnemyId are copied as written. No link is checked
                            // here between AttachEnemyId and any parsed enemy's ID.
                            _itemBoxInfoList[itemBoxInfoListCount].phase = int.Parse(_phase);
                            Debug.Log("->" + "Phase" + " : " + _phase);
                        }
                        else if (xmlTextReader.IsStartElement("AttachEnemyId"))
                        {
                            string _id = xmlTextReader.ReadElementString("AttachEnemyId");
                            _itemBoxInfoList[itemBoxInfoListCount].attachEnemyId = int.Parse(_id);
                            Debug.Log("->" + "AttachEnemyId" + " : " + _id);
                        }
                        else
                        {
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                    case ElementType.EnemyCamp:
                        // The index of the camp created when <EnemyCamp> was met. It stays valid
                        // throughout this state because nothing else appends to _enemyCampInfoList
                        // until the state returns to None.
                        int enemyCampInfoListCount = _enemyCampInfoList.Count -1;
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "EnemyCamp")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("ID"))
                        {
                            string _id = xmlTextReader.ReadElementString("ID");
                            // Children of a block may arrive in any order. Write puts HP last,
                            // while this parser accepts it anywhere inside the block.
                            _enemyCampInfoList[enemyCampInfoListCount].id = int.Parse(_id);
                            Debug.Log("->" + "ID" + " : " + _id);
                        }
                        else if (xmlTextReader.IsStartElement("HP"))
                        {
                            string _hp = xmlTextReader.ReadElementString("HP");
                            _enemyCampInfoList[enemyCampInfoListCount].hp = int.Parse(_hp);
                            Debug.Log("->" + "HP" + " : " + _hp);
                        }
                        else if (xmlTextReader.IsStartElement("PosX"))
                        {
                            string _posX = xmlTextReader.ReadElementString("PosX");
                            _enemyCampInfoList[enemyCampInfoListCount].posX = float.Parse(_posX);
                            Debug.Log("->" + "PosX" + " : " + _posX);
                        }
                        else if (xmlTextReader.IsStartElement("PosY"))
                        {
                            string _posY = xmlTextReader.ReadElementString("PosY");
                            _enemyCampInfoList[enemyCampInfoListCount].posY = float.Parse(_posY);
                            Debug.Log("->" + "PosY" + " : " + _posY);
                        }
                        else if (xmlTextReader.IsStartElement("Angle"))
                        {
                            string _angle = xmlTextReader.ReadElementString("Angle");
                            _enemyCampInfoList[enemyCampInfoListCount].angle = float.Parse(_angle);
                            Debug.Log("->" + "Angle" + " : " + _angle);
                        }
                        else
                        {
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                    case ElementType.Enemy:
                        // The target enemy is the list's last entry, the one added at <Enemy>. A
                        // list that already held entries keeps them in front of the new one.
                        int enemyInfoListCount = _enemyInfoList.Count - 1;
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "Enemy")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("ID"))
                        {
                            string _id = xmlTextReader.ReadElementString("ID");
                            _enemyInfoList[enemyInfoListCount].id = int.Parse(_id);
                            Debug.Log("->" + "ID" + " : " + _id);
                        }
                        else if (xmlTextReader.IsStartElement("RoboType"))
                        {
                            string _roboType = xmlTextReader.ReadElementString("RoboType");
                            // Enemies and NPCs interpret RoboType through
                            // BattleRoboModel.RoboModelType, while raid bosses use
                            // BattleRaidBossModel.RoboModelType.
                            _enemyInfoList[enemyInfoListCount].roboType = (BattleRoboModel.RoboModelType)int.Parse(_roboType);
                            Debug.Log("->" + "RoboType" + " : " + _roboType);
                        }
                        else if (xmlTextReader.IsStartElement("PosX"))
                        {
                            string _posX = xmlTextReader.ReadElementString("PosX");
                            _enemyInfoList[enemyInfoListCount].posX = float.Parse(_posX);
                            Debug.Log("->" + "PosX" + " : " + _posX);
                        }
                        else if (xmlTextReader.IsStartElement("PosY"))
                        {
                            string _posY = xmlTextReader.ReadElementString("PosY");
                            _enemyInfoList[enemyInfoListCount].posY = float.Parse(_posY);
                            Debug.Log("->" + "PosY" + " : " + _posY);
                        }
                        else if (xmlTextReader.IsStartElement("Angle"))
                        {
                            string _angle = xmlTextReader.ReadElementString("Angle");
                            _enemyInfoList[enemyInfoListCount].angle = float.Parse(_angle);
                            Debug.Log("->" + "Angle" + " : " + _angle);
                        }
                        else if (xmlTextReader.IsStartElement("AttackType"))
                        {
                            string _attackType = xmlTextReader.ReadElementString("AttackType");
                            _enemyInfoList[enemyInfoListCount].attackType = (BattleRobo.RoboAttackType)int.Parse(_attackType);
                            Debug.Log("->" + "AttackType" + " : " + _attackType);
                        }
                        else if (xmlTextReader.IsStartElement("WeaponType"))
                        {
                            string _weaponType = xmlTextReader.ReadElementString("WeaponType");
                            // Enemies have a single WeaponType field. Raid bosses carry weapon
                            // types per AttackSet and per HitSet instead.
                            _enemyInfoList[enemyInfoListCount].weaponType = (BattleWeaponModel.WeaponType)int.Parse(_weaponType);
                            Debug.Log("->" + "WeaponType" + " : " + _weaponType);
                        }
                        else if (xmlTextReader.IsStartElement("HP"))
                        {
                            string _hp = xmlTextReader.ReadElementString("HP");
                            _enemyInfoList[enemyInfoListCount].hp = int.Parse(_hp);
                            Debug.Log("->" + "HP" + " : " + _hp);
                        }
                        else if (xmlTextReader.IsStartElement("AttackDamage"))
                        {
                            string _attackDamage = xmlTextReader.ReadElementString("AttackDamage");
                            _enemyInfoList[enemyInfoListCount].attackDamage = int.Parse(_attackDamage);
                            Debug.Log("->" + "AttackDamage" + " : " + _attackDamage);
                        }
                        else if (xmlTextReader.IsStartElement("AttackInterval"))
                        {
                            string _attackTime = xmlTextReader.ReadElementString("AttackInterval");
                            // AttackInterval and AttackRange are floats, so "1.5" is accepted. HP,
                            // AttackDamage and Defence next to them are integers and reject
                            // fractions.
                            _enemyInfoList[enemyInfoListCount].attackInterval = float.Parse(_attackTime);
                            Debug.Log("->" + "AttackInterval" + " : " + _attackTime);
                        }
                        else if (xmlTextReader.IsStartElement("AttackRange"))
                        {
                            string _attackRange = xmlTextReader.ReadElementString("AttackRange");
                            _enemyInfoList[enemyInfoListCount].attackRange = float.Parse(_attackRange);
                            Debug.Log("->" + "AttackRange" + " : " + _attackRange);
                        }
                        else if (xmlTextReader.IsStartElement("Defence"))
                        {
                            string _defence = xmlTextReader.ReadElementString("Defence");
                            _enemyInfoList[enemyInfoListCount].defence = int.Parse(_defence);
                            Debug.Log("->" + "Defence" + " : " + _defence);
                        }
                        else if (xmlTextReader.IsStartElement("Speed"))
                        {
                            string _speed = xmlTextReader.ReadElementString("Speed");
                            // Speed is an integer for enemies, NPCs and raid bosses, so "3.5"
                            // throws FormatException and ends the read.
                            _enemyInfoList[enemyInfoListCount].speed = int.Parse(_speed);
                            Debug.Log("->" + "Speed" + " : " + _speed);
                        }
                        else if (xmlTextReader.IsStartElement("AIType"))
                        {
                            string _aiType = xmlTextReader.ReadElementString("AIType");
                            // AIType may repeat. Each occurrence appends one value to aiList, so
                            // <AIType>2</AIType><AIType>5</AIType> gives a two-element list in
                            // file order. Write emits one tag per list entry, which keeps that
                            // order across a save and a load.
                            BattleEnemyRobo.AIType _aiTypeEnum = (BattleEnemyRobo.AIType)int.Parse(_aiType);
                            _enemyInfoList[enemyInfoListCount].aiList.Add(_aiTypeEnum);
                            Debug.Log("->" + "AIType" + " : " + _aiType);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceType"))
                        {
                            string _type = xmlTextReader.ReadElementString("ReinforceType");
                            _enemyInfoList[enemyInfoListCount].reinforceType = (BattleEnemyRobo.ReinforceType)int.Parse(_type);
                            Debug.Log("->" + "ReinforceType" + " : " + _type);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceValue"))
                        {
                            string _value = xmlTextReader.ReadElementString("ReinforceValue");
                            _enemyInfoList[enemyInfoListCount].reinforceValue = int.Parse(_value);
                            Debug.Log("->" + "ReinforceValue" + " : " + _value);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceCamera"))
                        {
                            string _type = xmlTextReader.ReadElementString("ReinforceCamera");
                            _enemyInfoList[enemyInfoListCount].reinforceCamera = (BattleEnemyRobo.ReinforceCameraType)int.Parse(_type);
                            Debug.Log("->" + "ReinforceCamera" + " : " + _type);
                        }
                        else if (xmlTextReader.IsStartElement("DropItemTableID"))
                        {
                            string _enemyItemBoxTableId = xmlTextReader.ReadElementString("DropItemTableID");
                            // DropItemTableID and DropItemPer are copied as written. No range
                            // check applies, so a percentage such as 150 or -1 passes through
                            // unchanged.
                            _enemyInfoList[enemyInfoListCount].dropItemTableId = int.Parse(_enemyItemBoxTableId);
                            Debug.Log("->" + "DropItemTableID" + " : " + _enemyItemBoxTableId);
                        }
                        else if (xmlTextReader.IsStartElement("DropItemPer"))
                        {
                            string _enemyItemBoxPer = xmlTextReader.ReadElementString("DropItemPer");
                            _enemyInfoList[enemyInfoListCount].dropItemPer = int.Parse(_enemyItemBoxPer);
                            Debug.Log("->" + "DropItemPer" + " : " + _enemyItemBoxPer);
                        }
                        else if (xmlTextReader.IsStartElement("PlayerExp"))
                        {
                            string _playerExp = xmlTextReader.ReadElementString("PlayerExp");
                            _enemyInfoList[enemyInfoListCount].playerExp = int.Parse(_playerExp);
                            Debug.Log("->" + "PlayerExp" + " : " + _playerExp);
                        }
                        else if (xmlTextReader.IsStartElement("PilotExp"))
                        {
                            string _pilotExp = xmlTextReader.ReadElementString("PilotExp");
                            _enemyInfoList[enemyInfoListCount].pilotExp = int.Parse(_pilotExp);
                            Debug.Log("->" + "PilotExp" + " : " + _pilotExp);
                        }
                        else if (xmlTextReader.IsStartElement("Money"))
                        {
                            string _money = xmlTextReader.ReadElementString("Money");
                            _enemyInfoList[enemyInfoListCount].money = int.Parse(_money);
                            Debug.Log("->" + "Money" + " : " + _money);
                        }
                        else if (xmlTextReader.IsStartElement("IsBoss"))
                        {
                            string _isBoss = xmlTextReader.ReadElementString("IsBoss");
                            // Parsed with the same positive-means-true rule as the other flags;
                            // Write stores true as 1.
                            _enemyInfoList[enemyInfoListCount].isBoss = (int.Parse(_isBoss) > 0) ? true : false;
                            Debug.Log("->" + "IsBoss" + " : " + _isBoss);
                        }
                        else if (xmlTextReader.IsStartElement("GroupID"))
                        {
                            string _groupId = xmlTextReader.ReadElementString("GroupID");
                            _enemyInfoList[enemyInfoListCount].groupId = int.Parse(_groupId);
                            Debug.Log("->" + "GroupID" + " : " + _groupId);
                        }
                        else if (xmlTextReader.IsStartElement("RaidBossID"))
                        {
                            string _raidBossId = xmlTextReader.ReadElementString("RaidBossID");
                            // RaidBossID on an ordinary enemy is stored as a plain integer. This
                            // parser does not match it against any RaidBoss entry's id.
                            _enemyInfoList[enemyInfoListCount].raidBossId = int.Parse(_raidBossId);
                            Debug.Log("->" + "RaidBossID" + " : " + _raidBossId);
                        }
                        else if (xmlTextReader.IsStartElement("SkillID"))
                        {
                            string _roboSkillId = xmlTextReader.ReadElementString("SkillID");
                            _enemyInfoList[enemyInfoListCount].roboSkillId = int.Parse(_roboSkillId);
                            Debug.Log("->" + "SkillID" + " : " + _roboSkillId);
                        }
                        else if (xmlTextReader.IsStartElement("SkillLevel"))
                        {
                            string _roboSkillLevel = xmlTextReader.ReadElementString("SkillLevel");
                            _enemyInfoList[enemyInfoListCount].roboSkillLevel = int.Parse(_roboSkillLevel);
                            Debug.Log("->" + "SkillLevel" + " : " + _roboSkillLevel);
                        }
                        else if (xmlTextReader.IsStartElement("SkillChargeOnStart"))
                        {
                            string _isSkillChargeOnStart = xmlTextReader.ReadElementString("SkillChargeOnStart");
                            // Another positive-means-true flag, written back as 1 or 0.
                            _enemyInfoList[enemyInfoListCount].isSkillChargeOnStart = (int.Parse(_isSkillChargeOnStart) > 0) ? true : false;
                            Debug.Log("->" + "SkillChargeOnStart" + " : " + _isSkillChargeOnStart);
                        }
                        else if (xmlTextReader.IsStartElement("RunAwayRate"))
                        {
                            string _damageMotionRate = xmlTextReader.ReadElementString("RunAwayRate");
                            _enemyInfoList[enemyInfoListCount].damageMotionRate = int.Parse(_damageMotionRate);
                            Debug.Log("->" + "RunAwayRate" + " : " + _damageMotionRate);
                        }
                        else if (xmlTextReader.IsStartElement("DamageMotionRate"))
                        {
                            string _damageMotionRate = xmlTextReader.ReadElementString("DamageMotionRate");
                            _enemyInfoList[enemyInfoListCount].damageMotionRate = int.Parse(_damageMotionRate);
                            Debug.Log("->" + "DamageMotionRate" + " : " + _damageMotionRate);
                        }
                        else if (xmlTextReader.IsStartElement("TargetTimeOut"))
                        {
                            string _targetTimeOut = xmlTextReader.ReadElementString("TargetTimeOut");
                            // TargetTimeOut is an integer here and for raid bosses, unlike the
                            // float timing fields such as PatrolWaitTime.
                            _enemyInfoList[enemyInfoListCount].targetTimeOut = int.Parse(_targetTimeOut);
                            Debug.Log("->" + "TargetTimeOut" + " : " + _targetTimeOut);
                        }
                        else if (xmlTextReader.IsStartElement("RestartAction"))
                        {
                            string _restartAction = xmlTextReader.ReadElementString("RestartAction");
                            // RestartAction uses BattleEnemyRobo.RestartActionType. Raid bosses
                            // read the same tag into BattleRaidRobo's enum of that name.
                            _enemyInfoList[enemyInfoListCount].restartAction = (BattleEnemyRobo.RestartActionType)int.Parse(_restartAction);
                            Debug.Log("->" + "RestartAction" + " : " + _restartAction);
                        }
                        else if (xmlTextReader.IsStartElement("PatrolPoint"))
                        {
                            string _patrolPoint = xmlTextReader.ReadElementString("PatrolPoint");
                            // PatrolPoint repeats like AIType. Points 3 then 7 in the file give
                            // patrolPointList [3, 7], and Write emits them in the same order.
                            int _point = int.Parse(_patrolPoint);
                            _enemyInfoList[enemyInfoListCount].patrolPointList.Add(_point);
                            Debug.Log("->" + "PatrolPoint" + " : " + _patrolPoint);
                        }
                        else if (xmlTextReader.IsStartElement("PatrolWaitTime"))
                        {
                            string _patrolWaitTime = xmlTextReader.ReadElementString("PatrolWaitTime");
                            _enemyInfoList[enemyInfoListCount].patrolWaitTime = float.Parse(_patrolWaitTime);
                            Debug.Log("->" + "PatrolWaitTime" + " : " + _patrolWaitTime);
                        }
                        else if (xmlTextReader.IsStartElement("SearchRange"))
                        {
                            string _searchRange = xmlTextReader.ReadElementString("SearchRange");
                            // SearchRange and RevengeTime are floats read under the invariant
                            // culture.
                            _enemyInfoList[enemyInfoListCount].searchRange = float.Parse(_searchRange);
                            Debug.Log("->" + "SearchRange" + " : " + _searchRange);
                        }
                        else if (xmlTextReader.IsStartElement("RevengeTime"))
                        {
                            string _revengeTime = xmlTextReader.ReadElementString("RevengeTime");
                            _enemyInfoList[enemyInfoListCount].revengeTime= float.Parse(_revengeTime);
                            Debug.Log("->" + "RevengeTime" + " : " + _revengeTime);
                        }
                        else
                        {
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                    case ElementType.Raid:
                        // The index of the raid boss created at <RaidBoss>. Nested AttackSet and
                        // AttackPattern blocks below reuse it for the whole block.
                        int raidInfoListCount = _raidInfoList.Count - 1;
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "RaidBoss")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("ID"))
                        {
                            string _id = xmlTextReader.ReadElementString("ID");
                            _raidInfoList[raidInfoListCount].id= int.Parse(_id);
                            Debug.Log("->" + "ID" + " : " + _id);
                        }
                        else if (xmlTextReader.IsStartElement("RoboType"))
                        {
                            string _roboType = xmlTextReader.ReadElementString("RoboType");
                            // The integer is cast to the raid boss model enum, a different type
                            // from the one enemies and NPCs use.
                            _raidInfoList[raidInfoListCount].roboType = (BattleRaidBossModel.RoboModelType)int.Parse(_roboType);
                            Debug.Log("->" + "RoboType" + " : " + _roboType);
                        }
                        else if (xmlTextReader.IsStartElement("PosX"))
                        {
                            string _posX = xmlTextReader.ReadElementString("PosX");
                            _raidInfoList[raidInfoListCount].posX = float.Parse(_posX);
                            Debug.Log("->" + "PosX" + " : " + _posX);
                        }
                        else if (xmlTextReader.IsStartElement("PosY"))
                        {
                            string _posY = xmlTextReader.ReadElementString("PosY");
                            _raidInfoList[raidInfoListCount].posY = float.Parse(_posY);
                            Debug.Log("->" + "PosY" + " : " + _posY);
                        }
                        else if (xmlTextReader.IsStartElement("Angle"))
                        {
                            string _angle = xmlTextReader.ReadElementString("Angle");
                            _raidInfoList[raidInfoListCount].angle = float.Parse(_angle);
                            Debug.Log("->" + "Angle" + " : " + _angle);
                        }
                        else if (xmlTextReader.IsStartElement("AttackType"))
                        {
                            string _attackType = xmlTextReader.ReadElementString("AttackType");
                            // Raid bosses share BattleRobo.RoboAttackType with enemies and NPCs
                            // for their top-level AttackType.
                            _raidInfoList[raidInfoListCount].attackType = (BattleRobo.RoboAttackType)int.Parse(_attackType);
                            Debug.Log("->" + "AttackType" + " : " + _attackType);
                        }
                        else if (xmlTextReader.IsStartElement("HP"))
                        {
                            string _hp = xmlTextReader.ReadElementString("HP");
                            _raidInfoList[raidInfoListCount].hp = int.Parse(_hp);
                            Debug.Log("->" + "HP" + " : " + _hp);
                        }
                        else if (xmlTextReader.IsStartElement("AttackDamage"))
                        {
                            string _attackDamage = xmlTextReader.ReadElementString("AttackDamage");
                            _raidInfoList[raidInfoListCount].attackDamage = int.Parse(_attackDamage);
                            Debug.Log("->" + "AttackDamage" + " : " + _attackDamage);
                        }
                        else if (xmlTextReader.IsStartElement("Defence"))
                        {
                            string _defence = xmlTextReader.ReadElementString("Defence");
                            _raidInfoList[raidInfoListCount].defence = int.Parse(_defence);
                            Debug.Log("->" + "Defence" + " : " + _defence);
                        }
                        else if (xmlTextReader.IsStartElement("Speed"))
                        {
                            string _speed = xmlTextReader.ReadElementString("Speed");
                            _raidInfoList[raidInfoListCount].speed = int.Parse(_speed);
                            Debug.Log("->" + "Speed" + " : " + _speed);
                        }
                        else if (xmlTextReader.IsStartElement("StunMax"))
                        {
                            string _stunMax = xmlTextReader.ReadElementString("StunMax");
                            // StunMax and StunResist exist only on raid bosses and are whole
                            // numbers.
                            _raidInfoList[raidInfoListCount].stunMax = int.Parse(_stunMax);
                            Debug.Log("->" + "StunMax" + " : " + _stunMax);
                        }
                        else if (xmlTextReader.IsStartElement("StunResist"))
                        {
                            string _stunResist = xmlTextReader.ReadElementString("StunResist");
                            _raidInfoList[raidInfoListCount].stunResist = int.Parse(_stunResist);
                            Debug.Log("->" + "StunResist" + " : " + _stunResist);
                        }
                        else if (xmlTextReader.IsStartElement("AIType"))
                        {
                            string _aiType = xmlTextReader.ReadElementString("AIType");
                            // Raid AI values use BattleRaidRobo.AIType and, like enemy AI, are
                            // appended in file order.
                            BattleRaidRobo.AIType _aiTypeEnum = (BattleRaidRobo.AIType)int.Parse(_aiType);
                            _raidInfoList[raidInfoListCount].aiList.Add(_aiTypeEnum);
                            Debug.Log("->" + "AIType" + " : " + _aiType);
                        }
                        else if (xmlTextReader.IsStartElement("DropItemTableID"))
                        {
                            string _itemTableId = xmlTextReader.ReadElementString("DropItemTableID");
                            _raidInfoList[raidInfoListCount].dropItemTableId = int.Parse(_itemTableId);
                            Debug.Log("->" + "DropItemTableID" + " : " + _itemTableId);
                        }
                        else if (xmlTextReader.IsStartElement("DropItemPer"))
                        {
                            string _itemTablePer= xmlTextReader.ReadElementString("DropItemPer");
                            _raidInfoList[raidInfoListCount].dropItemPer= int.Parse(_itemTablePer);
                            Debug.Log("->" + "DropItemPer" + " : " + _itemTablePer);
                        }
                        else if (xmlTextReader.IsStartElement("PlayerExp"))
                        {
                            string _playerExp = xmlTextReader.ReadElementString("PlayerExp");
                            _raidInfoList[raidInfoListCount].playerExp = int.Parse(_playerExp);
                            Debug.Log("->" + "PlayerExp" + " : " + _playerExp);
                        }
                        else if (xmlTextReader.IsStartElement("PilotExp"))
                        {
                            string _pilotExp = xmlTextReader.ReadElementString("PilotExp");
                            _raidInfoList[raidInfoListCount].pilotExp = int.Parse(_pilotExp);
                            Debug.Log("->" + "PilotExp" + " : " + _pilotExp);
                        }
                        else if (xmlTextReader.IsStartElement("Money"))
                        {
                            string _money = xmlTextReader.ReadElementString("Money");
                            _raidInfoList[raidInfoListCount].money = int.Parse(_money);
                            Debug.Log("->" + "Money" + " : " + _money);
                        }
                        else if (xmlTextReader.IsStartElement("IsBoss"))
                        {
                            string _isBoss = xmlTextReader.ReadElementString("IsBoss");
                            _raidInfoList[raidInfoListCount].isBoss = (int.Parse(_isBoss) > 0) ? true : false;
                            Debug.Log("->" + "IsBoss" + " : " + _isBoss);
                        }
                        else if (xmlTextReader.IsStartElement("RaidBossID"))
                        {
                            string _raidBossId = xmlTextReader.ReadElementString("RaidBossID");
                            _raidInfoList[raidInfoListCount].raidBossId = int.Parse(_raidBossId);
                            Debug.Log("->" + "RaidBossID" + " : " + _raidBossId);
                        }
                        else if (xmlTextReader.IsStartElement("Color"))
                        {
                            string _color = xmlTextReader.ReadElementString("Color");
                            // Color is stored as a plain integer.
                            _raidInfoList[raidInfoListCount].color = int.Parse(_color);
                            Debug.Log("->" + "Color" + " : " + _color);
                        }
                        else if (xmlTextReader.IsStartElement("TargetTimeOut"))
                        {
                            string _targetTimeOut = xmlTextReader.ReadElementString("TargetTimeOut");
                            _raidInfoList[raidInfoListCount].targetTimeOut= int.Parse(_targetTimeOut);
                            Debug.Log("->" + "TargetTimeOut" + " : " + _targetTimeOut);
                        }
                        else if (xmlTextReader.IsStartElement("RestartAction"))
                        {
                            string _restartAction = xmlTextReader.ReadElementString("RestartAction");
                            _raidInfoList[raidInfoListCount].restartAction = (BattleRaidRobo.RestartActionType)int.Parse(_restartAction);
                            Debug.Log("->" + "RestartAction" + " : " + _restartAction);
                        }
                        else if (xmlTextReader.IsStartElement("AttackSet"))
                        {
                            // Nested blocks are parsed inline with their own loop rather than a
                            // new state. The index is read before Add, so it equals the position
                            // of the element Add appends. With two sets already present it is 2,
                            // and every child below writes into attackSetList[2].
                            int attackSetListLength = _raidInfoList[raidInfoListCount].attackSetList.Count;
                            _raidInfoList[raidInfoListCount].attackSetList.Add(new BattleRaidRobo.AttackSet());
                            // Steps off the <AttackSet> start tag, so the inner loop begins on the
                            // block's first child or on the whitespace before it.
                            xmlTextReader.Read();
                            // Runs until the reader stands on </AttackSet>. The children's own end
                            // tags never stop it, because ReadElementString consumes them and the
                            // HitSet and EffectSet branches consume theirs.
                            while (xmlTextReader.NodeType != XmlNodeType.EndElement || xmlTextReader.Name != "AttackSet")
                            {
                                if (xmlTextReader.IsStartElement("AttackType"))
                                {
                                    string _type = xmlTextReader.ReadElementString("AttackType");
                                    Debug.Log("->" + "AttackType" + " : " + _type);
                                }
                                else if (xmlTextReader.IsStartElement("WeaponType"))
                                {
                                    string _weaponType = xmlTextReader.ReadElementString("WeaponType");
                                    BattleWeaponModel.WeaponType _weaponTypeEnum = (BattleWeaponModel.WeaponType)int.Parse(_weaponType);
                                    // Each AttackSet carries its own WeaponType, independent of
                                    // any HitSet weapon types inside it.
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].weaponType = _weaponTypeEnum;
                                    Debug.Log("->" + "WeaponType" + " : " + _weaponType);
                                }
                                else if (xmlTextReader.IsStartElement("TargetType"))
                                {
                                    string _type = xmlTextReader.ReadElementString("TargetType");
                                    // TargetType is cast to StageCreater.WeaponBullets.TargetType,
                                    // an enum outside the raid classes.
                                    StageCreater.WeaponBullets.TargetType _bulletType = (StageCreater.WeaponBullets.TargetType)int.Parse(_type);
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].targetType = _bulletType;
                                    Debug.Log("->" + "TargetType" + " : " + _type);
                                }
                                else if (xmlTextReader.IsStartElement("AnimType"))
                                {
                                    string _animType = xmlTextReader.ReadElementString("AnimType");
                                    Debug.Log("->" + "AnimType" + " : " + _animType);
                                }
                                else if (xmlTextReader.IsStartElement("TriggerTime"))
                                {
                                    string _triggerTime = xmlTextReader.ReadElementString("TriggerTime");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].triggerTime = float.Parse(_triggerTime);
                                    Debug.Log("->" + "TriggerTime" + " : " + _triggerTime);
                                }
                                else if (xmlTextReader.IsStartElement("AttackNum"))
                                {
                                    string _attackNum= xmlTextReader.ReadElementString("AttackNum");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].attackNum = int.Parse(_attackNum);
                                    Debug.Log("->" + "AttackNum" + " : " + _attackNum);
                                }
                                else if (xmlTextReader.IsStartElement("Damage"))
                                {
                                    string _damage = xmlTextReader.ReadElementString("Damage");
                                    // Damage is a float here, unlike the integer AttackDamage of
                                    // enemies and raid bosses, so "12.5" is accepted.
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].damage = float.Parse(_damage);
                                    Debug.Log("->" + "Damage" + " : " + _damage);
                                }
                                else if (xmlTextReader.IsStartElement("DamageRadius"))
                                {
                                    string _damageRadius = xmlTextReader.ReadElementString("DamageRadius");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].damageRadius = float.Parse(_damageRadius);
                                    Debug.Log("->" + "DamageRadius" + " : " + _damageRadius);
                                }
                                else if (xmlTextReader.IsStartElement("Range"))
                                {
                                    string _range = xmlTextReader.ReadElementString("Range");
                                    // Range and MinRange are read separately. Nothing here
                                    // requires MinRange to be below Range.
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].range = float.Parse(_range);
                                    Debug.Log("->" + "Range" + " : " + _range);
                                }
                                else if (xmlTextReader.IsStartElement("MinRange"))
                                {
                                    string _minRange = xmlTextReader.ReadElementString("MinRange");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].minRange = float.Parse(_minRange);
                                    Debug.Log("->" + "MinRange" + " : " + _minRange);
                                }
                                else if (xmlTextReader.IsStartElement("Angle"))
                                {
                                    string _angle = xmlTextReader.ReadElementString("Angle");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].angle = float.Parse(_angle);
                                    Debug.Log("->" + "Angle" + " : " + _angle);
                                }
                                else if (xmlTextReader.IsStartElement("IntervalBefore"))
                                {
                                    string _intervalBefore = xmlTextReader.ReadElementString("IntervalBefore");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].intervalBefore = float.Parse(_intervalBefore);
                                    Debug.Log("->" + "IntervalBefore" + " : " + _intervalBefore);
                                }
                                else if (xmlTextReader.IsStartElement("IntervalAfter"))
                                {
                                    string _intervalAfter = xmlTextReader.ReadElementString("IntervalAfter");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].intervalAfter = float.Parse(_intervalAfter);
                                    Debug.Log("->" + "IntervalAfter" + " : " + _intervalAfter);
                                }
                                else if (xmlTextReader.IsStartElement("AnimSpeed"))
                                {
                                    string _animSpeed = xmlTextReader.ReadElementString("AnimSpeed");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].animSpeed = float.Parse(_animSpeed);
                                    Debug.Log("->" + "AnimSpeed" + " : " + _animSpeed);
                                }
                                else if (xmlTextReader.IsStartElement("Scale"))
                                {
                                    string _scale = xmlTextReader.ReadElementString("Scale");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].scale = float.Parse(_scale);
                                    Debug.Log("->" + "Scale" + " : " + _scale);
                                }
                                else if (xmlTextReader.IsStartElement("AnimNumber"))
                                {
                                    string _animNumber = xmlTextReader.ReadElementString("AnimNumber");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].animNumber = int.Parse(_animNumber);
                                    Debug.Log("->" + "AnimNumber" + " : " + _animNumber);
                                }
                                else if (xmlTextReader.IsStartElement("KnockBack"))
                                {
                                    string _knockBack = xmlTextReader.ReadElementString("KnockBack");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].knockBack = float.Parse(_knockBack);
                                    Debug.Log("->" + "KnockBack" + " : " + _knockBack);
                                }
                                else if (xmlTextReader.IsStartElement("KnockBackType"))
                                {
                                    string _knockBackType = xmlTextReader.ReadElementString("KnockBackType");
                                    // KnockBackType uses BattleChara.KnockBackType, a different
                                    // type from the other enums in an AttackSet.
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].knockBackType = (BattleChara.KnockBackType)int.Parse(_knockBackType);
                                    Debug.Log("->" + "KnockBackType" + " : " + _knockBackType);
                                }
                                else if (xmlTextReader.IsStartElement("MaxHit"))
                                {
                                    string _maxHit = xmlTextReader.ReadElementString("MaxHit");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].maxHit = int.Parse(_maxHit);
                                    Debug.Log("->" + "MaxHit" + " : " + _maxHit);
                                }
                                else if (xmlTextReader.IsStartElement("LoopType"))
                                {
                                    string _loopType = xmlTextReader.ReadElementString("LoopType");
                                    // LoopType and HitType are enums nested in
                                    // BattleRaidRobo.AttackSet and are stored as cast.
                                    BattleRaidRobo.AttackSet.LoopType _loopTypeEnum = (BattleRaidRobo.AttackSet.LoopType)int.Parse(_loopType);
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].loopType = _loopTypeEnum;
                                    Debug.Log("->" + "LoopType" + " : " + _loopType);
                                }
                                else if (xmlTextReader.IsStartElement("IsWeakAllAngle"))
                                {
                                    string _isWeakAllAngle = xmlTextReader.ReadElementString("IsWeakAllAngle");
                                    // Both IsWeakAllAngle and IgnoreCamp use the
                                    // positive-means-true rule.
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].isWeakAllAngle = (int.Parse(_isWeakAllAngle) > 0) ? true : false;
                                    Debug.Log("->" + "IsWeakAllAngle" + " : " + _isWeakAllAngle);
                                }
                                else if (xmlTextReader.IsStartElement("IgnoreCamp"))
                                {
                                    string _ignoreCamp = xmlTextReader.ReadElementString("IgnoreCamp");
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].ignoreCamp = (int.Parse(_ignoreCamp) > 0) ? true : false;
                                    Debug.Log("->" + "IgnoreCamp" + " : " + _ignoreCamp);
                                }
								else if (xmlTextReader.IsStartElement("HitType"))
								{
									string _hitType = xmlTextReader.ReadElementString("HitType");
									BattleRaidRobo.AttackSet.HitType _hitTypeEnum = (BattleRaidRobo.AttackSet.HitType)int.Parse(_hitType);
									_raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitType = _hitTypeEnum;
									Debug.Log("->" + "HitType" + " : " + _hitType);
								}
                                else if (xmlTextReader.IsStartElement("HitSet"))
                                {
                                    // A third level of nesting. The current attack set's
                                    // hitSetList gets a new HitSet, with its index taken before
                                    // Add as above. An AttackSet may hold several HitSet blocks,
                                    // each appended in file order.
                                    int hitSetListLength = _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList.Count;
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList.Add(new BattleRaidRobo.HitSet());
                                    xmlTextReader.Read();
                                    // The loop stops on </HitSet>. All children here are text-only
                                    // elements consumed whole by ReadElementString.
                                    while (xmlTextReader.NodeType != XmlNodeType.EndElement || xmlTextReader.Name != "HitSet")
                                    {
                                        if (xmlTextReader.IsStartElement("WeaponType"))
                                        {
                                            string _weaponType = xmlTextReader.ReadElementString("WeaponType");
                                            BattleWeaponModel.WeaponType _weaponTypeEnum = (BattleWeaponModel.WeaponType)int.Parse(_weaponType);
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].weaponType = _weaponTypeEnum;
                                            Debug.Log("->" + "WeaponType" + " : " + _weaponType);
                                        }
                                        else if (xmlTextReader.IsStartElement("TriggerTime"))
                                        {
                                            string _triggerTime = xmlTextReader.ReadElementString("TriggerTime");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].triggerTime = float.Parse(_triggerTime);
                                            Debug.Log("->" + "TriggerTime" + " : " + _triggerTime);
                                        }
                                        else if (xmlTextReader.IsStartElement("AttackNum"))
                                        {
                                            string _attackNum = xmlTextReader.ReadElementString("AttackNum");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].attackNum = int.Parse(_attackNum);
                                            Debug.Log("->" + "AttackNum" + " : " + _attackNum);
                                        }
                                        else if (xmlTextReader.IsStartElement("Damage"))
                                        {
                                            string _damage = xmlTextReader.ReadElementString("Damage");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].damage = float.Parse(_damage);
                                            Debug.Log("->" + "Damage" + " : " + _damage);
                                        }
                                        else if (xmlTextReader.IsStartElement("DamageRadius"))
                                        {
                                            string _damageRadius = xmlTextReader.ReadElementString("DamageRadius");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].damageRadius = float.Parse(_damageRadius);
                                            Debug.Log("->" + "DamageRadius" + " : " + _damageRadius);
                                        }
                                        else if (xmlTextReader.IsStartElement("KnockBack"))
                                        {
                                            string _knockBack = xmlTextReader.ReadElementString("KnockBack");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].knockBack = float.Parse(_knockBack);
                                            Debug.Log("->" + "KnockBack" + " : " + _knockBack);
                                        }
                                        else if (xmlTextReader.IsStartElement("CenterTransName"))
                                        {
                                            string _centerTransName = xmlTextReader.ReadElementString("CenterTransName");
                                            // CenterTransName is kept as text, not parsed. Write
                                            // puts it back with WriteString, without conversion.
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].centerTransName = _centerTransName;
                                            Debug.Log("->" + "CenterTransName" + " : " + _centerTransName);
                                        }
                                        else if (xmlTextReader.IsStartElement("EffectId"))
                                        {
                                            string _effectId = xmlTextReader.ReadElementString("EffectId");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].effectId = int.Parse(_effectId);
                                            Debug.Log("->" + "EffectId" + " : " + _effectId);
                                        }
                                        else if (xmlTextReader.IsStartElement("Se"))
                                        {
                                            string _se = xmlTextReader.ReadElementString("Se");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].hitSetList[hitSetListLength].se = int.Parse(_se);
                                            Debug.Log("->" + "Se" + " : " + _se);
                                        }
                                        else
                                        {
                                            // Unknown HitSet children are skipped with their
                                            // subtree. An end tag is left in place, so the loop's
                                            // own test can catch </HitSet>.
                                            SkipUnknownNode(xmlTextReader);
                                        }
                                    }
                                    // Consumes the </HitSet> the inner loop stopped on, returning
                                    // the reader to sibling level inside the AttackSet.
                                    xmlTextReader.Read();
                                }
                                else if (xmlTextReader.IsStartElement("EffectSet"))
                                {
                                    // EffectSet mirrors HitSet: a new entry is appended to
                                    // effectSetList and filled until </EffectSet>.
                                    int effectSetListLength = _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].effectSetList.Count;
                                    _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].effectSetList.Add(new BattleRaidRobo.EffectSet());
                                    xmlTextReader.Read();
                                    while (xmlTextReader.NodeType != XmlNodeType.EndElement || xmlTextReader.Name != "EffectSet")
                                    {
                                        if (xmlTextReader.IsStartElement("TriggerTime"))
                                        {
                                            string _triggerTime = xmlTextReader.ReadElementString("TriggerTime");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].effectSetList[effectSetListLength].triggerTime = float.Parse(_triggerTime);
                                            Debug.Log("->" + "TriggerTime" + " : " + _triggerTime);
                                        }
                                        else if (xmlTextReader.IsStartElement("CenterTransName"))
                                        {
                                            string _centerTransName = xmlTextReader.ReadElementString("CenterTransName");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].effectSetList[effectSetListLength].centerTransName = _centerTransName;
                                            Debug.Log("->" + "CenterTransName" + " : " + _centerTransName);
                                        }
                                        else if (xmlTextReader.IsStartElement("EffectId"))
                                        {
                                            string _effectId = xmlTextReader.ReadElementString("EffectId");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].effectSetList[effectSetListLength].effectId = int.Parse(_effectId);
                                            Debug.Log("->" + "EffectId" + " : " + _effectId);
                                        }
                                        else if (xmlTextReader.IsStartElement("Se"))
                                        {
                                            string _se = xmlTextReader.ReadElementString("Se");
                                            _raidInfoList[raidInfoListCount].attackSetList[attackSetListLength].effectSetList[effectSetListLength].se = int.Parse(_se);
                                            Debug.Log("->" + "Se" + " : " + _se);
                                        }
                                        else
                                        {
                                            SkipUnknownNode(xmlTextReader);
                                        }
                                    }
                                    // Consumes </EffectSet> so the AttackSet loop continues with
                                    // the next sibling.
                                    xmlTextReader.Read();
                                }
                                else
                                {
                                    // Unknown children of an AttackSet are skipped whole,
                                    // including any nested block other than HitSet and EffectSet.
                                    SkipUnknownNode(xmlTextReader);
                                }
                            }
                            // Consumes </AttackSet>. The state stays Raid, so the next pass
                            // handles the raid boss's next child.
                            xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("AttackPattern"))
                        {
                            // Attack patterns use the same index-then-Add step. With one pattern
                            // already present, this one is attackPatternList[1].
                            int attackPatternListLength = _raidInfoList[raidInfoListCount].attackPatternList.Count;
                            _raidInfoList[raidInfoListCount].attackPatternList.Add(new BattleRaidRobo.AttackPattern());
                            xmlTextReader.Read();
                            while (xmlTextReader.NodeType != XmlNodeType.EndElement || xmlTextReader.Name != "AttackPattern")
                            {
                                if (xmlTextReader.IsStartElement("AttackNode"))
                                {
                                    // AttackNode is nested inside AttackPattern. The node index
                                    // comes from the current pattern's attackNodeList, so counting
                                    // restarts at 0 for each pattern.
                                    int attackNodeListLength = _raidInfoList[raidInfoListCount].attackPatternList[attackPatternListLength].attackNodeList.Count;
                                    _raidInfoList[raidInfoListCount].attackPatternList[attackPatternListLength].attackNodeList.Add(new BattleRaidRobo.AttackPattern.AttackNode());
                                    xmlTextReader.Read();
                                    while (xmlTextReader.NodeType != XmlNodeType.EndElement || xmlTextReader.Name != "AttackNode")
                                    {
                                        if (xmlTextReader.IsStartElement("AttackSetId"))
                                        {
                                            string _attackId = xmlTextReader.ReadElementString("AttackSetId");
                                            // AttackSetId is stored as a number. This parser does
                                            // not check that it matches an existing AttackSet.
                                            _raidInfoList[raidInfoListCount].attackPatternList[attackPatternListLength].attackNodeList[attackNodeListLength].attackSetId = int.Parse(_attackId);
                                            Debug.Log("->" + "AttackSetId" + " : " + _attackId);
                                        }
                                        else if(xmlTextReader.IsStartElement("ChaseType"))
                                        {
                                            string _chaseType = xmlTextReader.ReadElementString("ChaseType");
                                            // The ChaseType tag fills the outRangeType field.
                                            // Write uses the same pairing, so the two stay in
                                            // step.
                                            BattleRaidRobo.AttackPattern.OutRangeType _chaseTypeEnum = (BattleRaidRobo.AttackPattern.OutRangeType)int.Parse(_chaseType);
                                            _raidInfoList[raidInfoListCount].attackPatternList[attackPatternListLength].attackNodeList[attackNodeListLength].outRangeType = _chaseTypeEnum;
                                            Debug.Log("->" + "ChaseType" + " : " + _chaseType);
                                        }
                                        else
                                        {
                                            SkipUnknownNode(xmlTextReader);
                                        }
                                    }
                                    // Consumes </AttackNode> and returns to the pattern's
                                    // children.
                                    xmlTextReader.Read();
                                }
                                else if (xmlTextReader.IsStartElement("Weight"))
                                {
                                    string _weight = xmlTextReader.ReadElementString("Weight");
                                    // Weight, Condition and ConditionValue belong to the pattern
                                    // as a whole. They may appear before or after its AttackNode
                                    // blocks.
                                    _raidInfoList[raidInfoListCount].attackPatternList[attackPatternListLength].weight = int.Parse(_weight);
                                    Debug.Log("->" + "Weight" + " : " + _weight);
                                }
                                else if (xmlTextReader.IsStartElement("Condition"))
                                {
                                    string _condition = xmlTextReader.ReadElementString("Condition");
                                    BattleRaidRobo.AttackPattern.Condition _conditionEnum = (BattleRaidRobo.AttackPattern.Condition)int.Parse(_condition);
                                    _raidInfoList[raidInfoListCount].attackPatternList[attackPatternListLength].condition = _conditionEnum;
                                    Debug.Log("->" + "Condition" + " : " + _condition);
                                }
                                else if (xmlTextReader.IsStartElement("ConditionValue"))
                                {
                                    string _conditionValue = xmlTextReader.ReadElementString("ConditionValue");
                                    _raidInfoList[raidInfoListCount].attackPatternList[attackPatternListLength].conditionValue = int.Parse(_conditionValue);
                                    Debug.Log("->" + "ConditionValue" + " : " + _conditionValue);
                                }
                                else
                                {
                                    SkipUnknownNode(xmlTextReader);
                                }
                            }
                            // Consumes </AttackPattern>; parsing continues with the raid boss's
                            // remaining children.
                            xmlTextReader.Read();
                        }
                        else
                        {
                            // Unknown raid boss children are skipped together with their subtree.
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                    case ElementType.Npc:
                        // The index of the NPC created at <Npc>. NPCs have no Defence field, and
                        // the NPC branches have no Defence tag.
                        int npcInfoListCount = _npcInfoList.Count - 1;
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "Npc")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("ID"))
                        {
                            string _id = xmlTextReader.ReadElementString("ID");
                            _npcInfoList[npcInfoListCount].id = int.Parse(_id);
                            Debug.Log("->" + "ID" + " : " + _id);
                        }
                        else if (xmlTextReader.IsStartElement("RoboType"))
                        {
                            string _roboType = xmlTextReader.ReadElementString("RoboType");
                            _npcInfoList[npcInfoListCount].roboType = (BattleRoboModel.RoboModelType)int.Parse(_roboType);
                            Debug.Log("->" + "RoboType" + " : " + _roboType);
                        }
                        else if (xmlTextReader.IsStartElement("PosX"))
                        {
                            string _posX = xmlTextReader.ReadElementString("PosX");
                            _npcInfoList[npcInfoListCount].posX = float.Parse(_posX);
                            Debug.Log("->" + "PosX" + " : " + _posX);
                        }
                        else if (xmlTextReader.IsStartElement("PosY"))
                        {
                            string _posY = xmlTextReader.ReadElementString("PosY");
                            _npcInfoList[npcInfoListCount].posY = float.Parse(_posY);
                            Debug.Log("->" + "PosY" + " : " + _posY);
                        }
                        else if (xmlTextReader.IsStartElement("Angle"))
                        {
                            string _angle = xmlTextReader.ReadElementString("Angle");
                            _npcInfoList[npcInfoListCount].angle = float.Parse(_angle);
                            Debug.Log("->" + "Angle" + " : " + _angle);
                        }
                        else if (xmlTextReader.IsStartElement("AttackType"))
                        {
                            string _attackType = xmlTextReader.ReadElementString("AttackType");
                            _npcInfoList[npcInfoListCount].attackType = (BattleRobo.RoboAttackType)int.Parse(_attackType);
                            Debug.Log("->" + "AttackType" + " : " + _attackType);
                        }
                        else if (xmlTextReader.IsStartElement("WeaponType"))
                        {
                            string _weaponType = xmlTextReader.ReadElementString("WeaponType");
                            _npcInfoList[npcInfoListCount].weaponType = (BattleWeaponModel.WeaponType)int.Parse(_weaponType);
                            Debug.Log("->" + "WeaponType" + " : " + _weaponType);
                        }
                        else if (xmlTextReader.IsStartElement("HP"))
                        {
                            string _hp = xmlTextReader.ReadElementString("HP");
                            _npcInfoList[npcInfoListCount].hp = int.Parse(_hp);
                            Debug.Log("->" + "HP" + " : " + _hp);
                        }
                        else if (xmlTextReader.IsStartElement("AttackDamage"))
                        {
                            string _attackDamage = xmlTextReader.ReadElementString("AttackDamage");
                            _npcInfoList[npcInfoListCount].attackDamage = int.Parse(_attackDamage);
                            Debug.Log("->" + "AttackDamage" + " : " + _attackDamage);
                        }
                        else if (xmlTextReader.IsStartElement("AttackInterval"))
                        {
                            string _attackTime = xmlTextReader.ReadElementString("AttackInterval");
                            _npcInfoList[npcInfoListCount].attackInterval = float.Parse(_attackTime);
                            Debug.Log("->" + "AttackInterval" + " : " + _attackTime);
                        }
                        else if (xmlTextReader.IsStartElement("AttackRange"))
                        {
                            string _attackRange = xmlTextReader.ReadElementString("AttackRange");
                            _npcInfoList[npcInfoListCount].attackRange = float.Parse(_attackRange);
                            Debug.Log("->" + "AttackRange" + " : " + _attackRange);
                        }
                        else if (xmlTextReader.IsStartElement("Speed"))
                        {
                            string _speed = xmlTextReader.ReadElementString("Speed");
                            _npcInfoList[npcInfoListCount].speed = int.Parse(_speed);
                            Debug.Log("->" + "Speed" + " : " + _speed);
                        }
                        else if (xmlTextReader.IsStartElement("AIType"))
                        {
                            string _aiType = xmlTextReader.ReadElementString("AIType");
                            BattleNpcRobo.AIType _aiTypeEnum = (BattleNpcRobo.AIType)int.Parse(_aiType);
                            // NPC AI values use BattleNpcRobo.AIType and are appended in file
                            // order.
                            _npcInfoList[npcInfoListCount].aiList.Add(_aiTypeEnum);
                            Debug.Log("->" + "AIType" + " : " + _aiType);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceType"))
                        {
                            string _type = xmlTextReader.ReadElementString("ReinforceType");
                            _npcInfoList[npcInfoListCount].reinforceType = (BattleNpcRobo.ReinforceType)int.Parse(_type);
                            Debug.Log("->" + "ReinforceType" + " : " + _type);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceValue"))
                        {
                            string _value = xmlTextReader.ReadElementString("ReinforceValue");
                            _npcInfoList[npcInfoListCount].reinforceValue = int.Parse(_value);
                            Debug.Log("->" + "ReinforceValue" + " : " + _value);
                        }
                        else if (xmlTextReader.IsStartElement("ReinforceCamera"))
                        {
                            string _type = xmlTextReader.ReadElementString("ReinforceCamera");
                            _npcInfoList[npcInfoListCount].reinforceCamera = (BattleNpcRobo.ReinforceCameraType)int.Parse(_type);
                            Debug.Log("->" + "ReinforceCamera" + " : " + _type);
                        }
                        else if (xmlTextReader.IsStartElement("CutinId"))
                        {
                            string _cutinId = xmlTextReader.ReadElementString("CutinId");
                            // CutinId is an NPC-only integer, stored as written.
                            _npcInfoList[npcInfoListCount].cutinId = int.Parse(_cutinId);
                            Debug.Log("->" + "CutinId" + " : " + _cutinId);
                        }
                        else if (xmlTextReader.IsStartElement("SkillID"))
                        {
                            string _roboSkillId = xmlTextReader.ReadElementString("SkillID");
                            _npcInfoList[npcInfoListCount].roboSkillId = int.Parse(_roboSkillId);
                            Debug.Log("->" + "SkillID" + " : " + _roboSkillId);
                        }
                        else if (xmlTextReader.IsStartElement("SkillLevel"))
                        {
                            string _roboSkillLevel = xmlTextReader.ReadElementString("SkillLevel");
                            _npcInfoList[npcInfoListCount].roboSkillLevel = int.Parse(_roboSkillLevel);
                            Debug.Log("->" + "SkillLevel" + " : " + _roboSkillLevel);
                        }
                        else if (xmlTextReader.IsStartElement("SkillChargeOnStart"))
                        {
                            string _isSkillChargeOnStart = xmlTextReader.ReadElementString("SkillChargeOnStart");
                            _npcInfoList[npcInfoListCount].isSkillChargeOnStart = (int.Parse(_isSkillChargeOnStart) > 0) ? true : false;
                            Debug.Log("->" + "SkillChargeOnStart" + " : " + _isSkillChargeOnStart);
                        }
                        else
                        {
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                    case ElementType.EventPoint:
                        // The index of the event point created at <EventPoint>.
                        int eventPointListCount = _pointInfoList.Count - 1;
                        if (xmlTextReader.NodeType == XmlNodeType.EndElement && xmlTextReader.Name == "EventPoint")
                        {
                            elementType = ElementType.None; xmlTextReader.Read();
                        }
                        else if (xmlTextReader.IsStartElement("ID"))
                        {
                            string _id = xmlTextReader.ReadElementString("ID");
                            _pointInfoList[eventPointListCount].id = int.Parse(_id);
                            Debug.Log("->" + "ID" + " : " + _id);
                        }
                        else if (xmlTextReader.IsStartElement("PosX"))
                        {
                            string _posX = xmlTextReader.ReadElementString("PosX");
                            _pointInfoList[eventPointListCount].posX = float.Parse(_posX);
                            Debug.Log("->" + "PosX" + " : " + _posX);
                        }
                        else if (xmlTextReader.IsStartElement("PosY"))
                        {
                            string _posY = xmlTextReader.ReadElementString("PosY");
                            _pointInfoList[eventPointListCount].posY = float.Parse(_posY);
                            Debug.Log("->" + "PosY" + " : " + _posY);
                        }
                        else if (xmlTextReader.IsStartElement("Type"))
                        {
                            string _type = xmlTextReader.ReadElementString("Type");
                            // The tag is named Type while the field is pointType. Write uses the
                            // same pairing.
                            _pointInfoList[eventPointListCount].pointType = (BattleEventPoint.PointType)int.Parse(_type);
                            Debug.Log("->" + "Type" + " : " + _type);
                        }
                        else if (xmlTextReader.IsStartElement("Radius"))
                        {
                            string _radius = xmlTextReader.ReadElementString("Radius");
                            // Radius is a float read under the invariant culture.
                            _pointInfoList[eventPointListCount].radius = float.Parse(_radius);
                            Debug.Log("->" + "Radius" + " : " + _radius);
                        }
                        else
                        {
                            SkipUnknownNode(xmlTextReader);
                        }
                        break;
                }
            }

            //Load終了
            xmlTextReader.Close();
            
            // Only the source that was actually opened is non-null, so exactly one of these two
            // closes runs.
            if (fs != null)
                fs.Close();
            if (stringReader != null)
                stringReader.Close();

            Debug.Log("---------------------");
            Debug.Log("StageData Read End.");
        }
        catch (FileNotFoundException e)
        {
            // _isStageEditor downgrades a missing file to a warning; elsewhere it is logged as an
            // error. Either way Read returns normally with the caller's objects unchanged.
            if (!_isStageEditor)
            {
                Debug.LogError(e.Message);
            }
            else
            {
                Debug.LogWarning(e.Message);
            }
        }
        catch (Exception e)
        {
            // Every other failure lands here and is logged by message only. That includes
            // XmlException from malformed markup, FormatException or OverflowException from a
            // parse, and DirectoryNotFoundException when the stagedata folder is absent. Entries
            // appended before the failure remain in the lists.
            Debug.LogError(e.Message);
        }
        finally
        {
            // Runs on every path, so the thread's culture is always restored, even after an
            // exception.
            Thread.CurrentThread.CurrentCulture = prevCulture;
        }
    }

    /// <summary>
    /// Serialises the given objects to the stage's file, replacing any existing file of that name.
    /// The lists are only read. An empty list produces no elements of that kind, and Read then adds
    /// nothing to the matching list. Failures are logged and not rethrown, so the console is the
    /// only sign that a save did not complete.
    /// </summary>
    public static void Write(int _stageId, bool _isPvp, StageCreater.StageBaseInfo _baseInfo, StageCreater.StageCameraInfo _cameraInfo, List<StageCreater.ItemBoxInfo> _itemBoxInfoList, List<StageCreater.EnemyCampInfo> _enemyCampInfoList, List<StageCreater.EnemyRoboInfo> _enemyInfoList, List<StageCreater.RaidRoboInfo> _raidInfoList, List<StageCreater.NpcRoboInfo> _npcInfoList, List<StageCreater.EventPointInfo> _pointInfoList)
    {
        Debug.Log("StageData Write Start.");
        CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
        // Without this, float.ToString follows the user's culture and could write 1.5 as "1,5".
        // Read, which parses under the invariant culture, would misread that. Using the invariant
        // culture on both sides keeps saved files readable on any machine.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        try
        {
            // Uses the same naming helper as Read and CheckExistStageData, so a saved file is
            // found again by the same id and PvP flag.
            string stageName = GetStageNameString(_stageId, _isPvp);
            // FileMode.Create truncates an existing file or creates a new one. The stagedata
            // folder must already exist; otherwise this throws DirectoryNotFoundException and
            // nothing is written.
            FileStream fs = new FileStream(xmlFullPath + stageName + ".xml", FileMode.Create, FileAccess.Write);
            // The XML declaration written by WriteStartDocument names UTF-8 as the encoding, which
            // matches the bytes this writer produces.
            XmlTextWriter xmlTextWriter = new XmlTextWriter(fs, Encoding.UTF8);

            //Writerの出力設定
            xmlTextWriter.Formatting = System.Xml.Formatting.Indented;

            //ドキュメントの開始タグを出力
            xmlTextWriter.WriteStartDocument();
            // Puts a newline between the declaration and the root. Read's None state passes over
            // this whitespace node.
            xmlTextWriter.WriteWhitespace("\n");

            //ルートの出力
            xmlTextWriter.WriteStartElement("StageData");


            //基本
            xmlTextWriter.WriteStartElement("BaseInfo");

            xmlTextWriter.WriteStartElement("MapName");
            // WriteString escapes characters such as < and &, so any map name comes back unchanged
            // through ReadElementString.
            xmlTextWriter.WriteString(_baseInfo.mapName);
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("ClearType");
            // Enums are written as their integer values and Read casts them back. Renumbering an
            // enum's members therefore changes what already saved stages mean.
            xmlTextWriter.WriteString(((int)_baseInfo.stageClearType).ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("PlayerExp");
            xmlTextWriter.WriteString(_baseInfo.playerExp.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("PilotExp");
            xmlTextWriter.WriteString(_baseInfo.pilotExp.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("Money");
            xmlTextWriter.WriteString(_baseInfo.money.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("StageTime");
            // Floats go out through ToString under the invariant culture, always with '.' as the
            // decimal separator, matching float.Parse in Read.
            xmlTextWriter.WriteString(_baseInfo.stageTime.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("StageMaxX");
            xmlTextWriter.WriteString(_baseInfo.stageMaxX.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("StageMinX");
            xmlTextWriter.WriteString(_baseInfo.stageMinX.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("StageMaxZ");
            xmlTextWriter.WriteString(_baseInfo.stageMaxZ.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("StageMinZ");
            xmlTextWriter.WriteString(_baseInfo.stageMinZ.ToString());
            xmlTextWriter.WriteEndElement();

            // Closes BaseInfo. Each WriteStartElement needs exactly one WriteEndElement; a missing
            // or extra call would nest every later section under the wrong parent.
            xmlTextWriter.WriteEndElement();


            //カメラ
            xmlTextWriter.WriteStartElement("Camera");

            xmlTextWriter.WriteStartElement("PosX");
            xmlTextWriter.WriteString(_cameraInfo.posX.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("PosY");
            xmlTextWriter.WriteString(_cameraInfo.posY.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("LookX");
            xmlTextWriter.WriteString(_cameraInfo.lookX.ToString());
            xmlTextWriter.WriteEndElement();

            xmlTextWriter.WriteStartElement("LookY");
            xmlTextWriter.WriteString(_cameraInfo.lookY.ToString());
            xmlTextWriter.WriteEndElement();

            // Closes Camera. The entity loops below start directly under the root.
            xmlTextWriter.WriteEndElement();


            //アイテムボックス
            foreach (StageCreater.ItemBoxInfo itemBoxInfo in _itemBoxInfoList)
            {
                // One ItemBox element per list entry, in list order, which is the order Read
                // recreates them in. BoxID, ItemTableID, Weight and the other tags that Read only
                // warns about are never written.
                xmlTextWriter.WriteStartElement("ItemBox");

                xmlTextWriter.WriteStartElement("PosX");
                xmlTextWriter.WriteString(itemBoxInfo.posX.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosY");
                xmlTextWriter.WriteString(itemBoxInfo.posY.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Angle");
                xmlTextWriter.WriteString(itemBoxInfo.angle.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("BoxType");
                xmlTextWriter.WriteString(((int)itemBoxInfo.boxType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("GroupID");
                xmlTextWriter.WriteString(itemBoxInfo.groupId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ClearFlag");
                // Booleans are saved as 1 or 0, which Read's positive-means-true rule maps back to
                // the same value.
                xmlTextWriter.WriteString((itemBoxInfo.clearFlag == true ? 1 : 0).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ReinforceType");
                xmlTextWriter.WriteString(((int)itemBoxInfo.reinforceType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ReinforceValue");
                xmlTextWriter.WriteString(itemBoxInfo.reinforceValue.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ReinforceCamera");
                xmlTextWriter.WriteString(((int)itemBoxInfo.reinforceCamera).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Phase");
                xmlTextWriter.WriteString(itemBoxInfo.phase.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttachEnemyId");
                xmlTextWriter.WriteString(itemBoxInfo.attachEnemyId.ToString());
                xmlTextWriter.WriteEndElement();

                // Closes this ItemBox before the next entry starts, so each box's fields stay
                // inside its own element.
                xmlTextWriter.WriteEndElement();
            }



            //敵陣
            foreach (StageCreater.EnemyCampInfo enemyCampInfo in _enemyCampInfoList)
            {
                // Camps are written with ID first and HP last; Read accepts them in any order.
                xmlTextWriter.WriteStartElement("EnemyCamp");

                xmlTextWriter.WriteStartElement("ID");
                xmlTextWriter.WriteString(enemyCampInfo.id.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosX");
                xmlTextWriter.WriteString(enemyCampInfo.posX.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosY");
                xmlTextWriter.WriteString(enemyCampInfo.posY.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Angle");
                xmlTextWriter.WriteString(enemyCampInfo.angle.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("HP");
                xmlTextWriter.WriteString(enemyCampInfo.hp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteEndElement();
            }

            //ザコ敵
            foreach (StageCreater.EnemyRoboInfo enemyInfo in _enemyInfoList)
            {
                // Enemy fields follow a fixed order. Repeated tags (AIType, PatrolPoint) are
                // written where their lists fall in that order.
                xmlTextWriter.WriteStartElement("Enemy");

                xmlTextWriter.WriteStartElement("ID");
                xmlTextWriter.WriteString(enemyInfo.id.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RoboType");
                xmlTextWriter.WriteString(((int)enemyInfo.roboType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosX");
                xmlTextWriter.WriteString(enemyInfo.posX.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosY");
                xmlTextWriter.WriteString(enemyInfo.posY.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Angle");
                xmlTextWriter.WriteString(enemyInfo.angle.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackType");
                xmlTextWriter.WriteString(((int)enemyInfo.attackType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("WeaponType");
                xmlTextWriter.WriteString(((int)enemyInfo.weaponType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("HP");
                xmlTextWriter.WriteString(enemyInfo.hp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackDamage");
                xmlTextWriter.WriteString(enemyInfo.attackDamage.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackInterval");
                xmlTextWriter.WriteString(enemyInfo.attackInterval.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackRange");
                xmlTextWriter.WriteString(enemyInfo.attackRange.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Defence");
                xmlTextWriter.WriteString(enemyInfo.defence.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Speed");
                xmlTextWriter.WriteString(enemyInfo.speed.ToString());
                xmlTextWriter.WriteEndElement();

                // One AIType element per entry. An empty aiList writes none, and Read then leaves
                // the new entry's aiList as constructed.
                foreach (BattleEnemyRobo.AIType aiType in enemyInfo.aiList)
                {
                    xmlTextWriter.WriteStartElement("AIType");
                    xmlTextWriter.WriteString(((int)aiType).ToString());
                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteStartElement("ReinforceType");
                xmlTextWriter.WriteString(((int)enemyInfo.reinforceType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ReinforceValue");
                xmlTextWriter.WriteString(enemyInfo.reinforceValue.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ReinforceCamera");
                xmlTextWriter.WriteString(((int)enemyInfo.reinforceCamera).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("DropItemTableID");
                xmlTextWriter.WriteString(enemyInfo.dropItemTableId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("DropItemPer");
                xmlTextWriter.WriteString(enemyInfo.dropItemPer.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PlayerExp");
                xmlTextWriter.WriteString(enemyInfo.playerExp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PilotExp");
                xmlTextWriter.WriteString(enemyInfo.pilotExp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Money");
                xmlTextWriter.WriteString(enemyInfo.money.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("IsBoss");
                // IsBoss is saved as 1 or 0.
                xmlTextWriter.WriteString((enemyInfo.isBoss == true ? 1 : 0).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("GroupID");
                xmlTextWriter.WriteString(enemyInfo.groupId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RaidBossID");
                xmlTextWriter.WriteString(enemyInfo.raidBossId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("SkillID");
                xmlTextWriter.WriteString(enemyInfo.roboSkillId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("SkillLevel");
                xmlTextWriter.WriteString(enemyInfo.roboSkillLevel.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("SkillChargeOnStart");
                xmlTextWriter.WriteString((enemyInfo.isSkillChargeOnStart == true ? 1 : 0).ToString());
                xmlTextWriter.WriteEndElement();

                // Only DamageMotionRate is written for this field.
                xmlTextWriter.WriteStartElement("DamageMotionRate");
                xmlTextWriter.WriteString(enemyInfo.damageMotionRate.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("TargetTimeOut");
                xmlTextWriter.WriteString(enemyInfo.targetTimeOut.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RestartAction");
                xmlTextWriter.WriteString(((int)enemyInfo.restartAction).ToString());
                xmlTextWriter.WriteEndElement();

                // Patrol points are written in list order, so a load appends them back in the same
                // sequence.
                foreach (int patrolPoint in enemyInfo.patrolPointList)
                {
                    xmlTextWriter.WriteStartElement("PatrolPoint");
                    xmlTextWriter.WriteString(patrolPoint.ToString());
                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteStartElement("PatrolWaitTime");
                xmlTextWriter.WriteString(enemyInfo.patrolWaitTime.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("SearchRange");
                xmlTextWriter.WriteString(enemyInfo.searchRange.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RevengeTime");
                xmlTextWriter.WriteString(enemyInfo.revengeTime.ToString());
                xmlTextWriter.WriteEndElement();

                // Closes the Enemy element after its last field.
                xmlTextWriter.WriteEndElement();
            }

            //レイドボス
            foreach (StageCreater.RaidRoboInfo raidInfo in _raidInfoList)
            {
                // The tag is RaidBoss, which Read maps to its Raid state.
                xmlTextWriter.WriteStartElement("RaidBoss");

                xmlTextWriter.WriteStartElement("ID");
                xmlTextWriter.WriteString(raidInfo.id.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RoboType");
                xmlTextWriter.WriteString(((int)raidInfo.roboType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosX");
                xmlTextWriter.WriteString(raidInfo.posX.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosY");
                xmlTextWriter.WriteString(raidInfo.posY.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Angle");
                xmlTextWriter.WriteString(raidInfo.angle.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackType");
                xmlTextWriter.WriteString(((int)raidInfo.attackType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("HP");
                xmlTextWriter.WriteString(raidInfo.hp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackDamage");
                xmlTextWriter.WriteString(raidInfo.attackDamage.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Defence");
                xmlTextWriter.WriteString(raidInfo.defence.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Speed");
                xmlTextWriter.WriteString(raidInfo.speed.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("StunMax");
                xmlTextWriter.WriteString(raidInfo.stunMax.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("StunResist");
                xmlTextWriter.WriteString(raidInfo.stunResist.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("DropItemTableID");
                xmlTextWriter.WriteString(raidInfo.dropItemTableId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("DropItemPer");
                xmlTextWriter.WriteString(raidInfo.dropItemPer.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PlayerExp");
                xmlTextWriter.WriteString(raidInfo.playerExp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PilotExp");
                xmlTextWriter.WriteString(raidInfo.pilotExp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Money");
                xmlTextWriter.WriteString(raidInfo.money.ToString());
                xmlTextWriter.WriteEndElement();

                // Raid AI types are written one element per entry, in list order.
                foreach (BattleRaidRobo.AIType aiType in raidInfo.aiList)
                {
                    xmlTextWriter.WriteStartElement("AIType");
                    xmlTextWriter.WriteString(((int)aiType).ToString());
                    xmlTextWriter.WriteEndElement();
                }            

                xmlTextWriter.WriteStartElement("IsBoss");
                xmlTextWriter.WriteString((raidInfo.isBoss == true ? 1 : 0).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RaidBossID");
                xmlTextWriter.WriteString(raidInfo.raidBossId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Color");
                xmlTextWriter.WriteString(raidInfo.color.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("TargetTimeOut");
                xmlTextWriter.WriteString(raidInfo.targetTimeOut.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RestartAction");
                xmlTextWriter.WriteString(((int)raidInfo.restartAction).ToString());
                xmlTextWriter.WriteEndElement();

                // Each AttackSet gets its flat fields first, then its HitSet and EffectSet
                // children. Read accepts these in any order inside the block.
                foreach (BattleRaidRobo.AttackSet attackSet in raidInfo.attackSetList)
                {
                    xmlTextWriter.WriteStartElement("AttackSet");

                    xmlTextWriter.WriteStartElement("WeaponType");
                    xmlTextWriter.WriteString(((int)attackSet.weaponType).ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("TargetType");
                    xmlTextWriter.WriteString(((int)attackSet.targetType).ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("TriggerTime");
                    xmlTextWriter.WriteString(attackSet.triggerTime.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("AttackNum");
                    xmlTextWriter.WriteString(attackSet.attackNum.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("Damage");
                    xmlTextWriter.WriteString(attackSet.damage.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("DamageRadius");
                    xmlTextWriter.WriteString(attackSet.damageRadius.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("Range");
                    xmlTextWriter.WriteString(attackSet.range.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("MinRange");
                    xmlTextWriter.WriteString(attackSet.minRange.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("Angle");
                    xmlTextWriter.WriteString(attackSet.angle.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("IntervalBefore");
                    xmlTextWriter.WriteString(attackSet.intervalBefore.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("IntervalAfter");
                    xmlTextWriter.WriteString(attackSet.intervalAfter.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("AnimSpeed");
                    xmlTextWriter.WriteString(attackSet.animSpeed.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("Scale");
                    xmlTextWriter.WriteString(attackSet.scale.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("AnimNumber");
                    xmlTextWriter.WriteString(attackSet.animNumber.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("KnockBack");
                    xmlTextWriter.WriteString(attackSet.knockBack.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("KnockBackType");
                    xmlTextWriter.WriteString(((int)attackSet.knockBackType).ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("MaxHit");
                    xmlTextWriter.WriteString(attackSet.maxHit.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("LoopType");
                    xmlTextWriter.WriteString(((int)attackSet.loopType).ToString());
                    xmlTextWriter.WriteEndElement();

					// HitType is written as the integer value of the AttackSet.HitType enum.
					xmlTextWriter.WriteStartElement("HitType");
					xmlTextWriter.WriteString(((int)attackSet.hitType).ToString());
					xmlTextWriter.WriteEndElement();

					xmlTextWriter.WriteStartElement("IsWeakAllAngle");
                    xmlTextWriter.WriteString((attackSet.isWeakAllAngle == true ? 1 : 0).ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("IgnoreCamp");
                    xmlTextWriter.WriteString((attackSet.ignoreCamp == true ? 1 : 0).ToString());
                    xmlTextWriter.WriteEndElement();

                    // HitSets are written inside the AttackSet element, one per entry, matching
                    // the inner loop in Read.
                    foreach (BattleRaidRobo.HitSet hitSet in attackSet.hitSetList)
                    {
                        xmlTextWriter.WriteStartElement("HitSet");

                        xmlTextWriter.WriteStartElement("WeaponType");
                        xmlTextWriter.WriteString(((int)hitSet.weaponType).ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("TriggerTime");
                        xmlTextWriter.WriteString(hitSet.triggerTime.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("AttackNum");
                        xmlTextWriter.WriteString(hitSet.attackNum.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("Damage");
                        xmlTextWriter.WriteString(hitSet.damage.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("DamageRadius");
                        xmlTextWriter.WriteString(hitSet.damageRadius.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("KnockBack");
                        xmlTextWriter.WriteString(hitSet.knockBack.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("CenterTransName");
                        // CenterTransName is written straight from the field, without ToString.
                        xmlTextWriter.WriteString(hitSet.centerTransName);
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("EffectId");
                        xmlTextWriter.WriteString(hitSet.effectId.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("Se");
                        xmlTextWriter.WriteString(hitSet.se.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteEndElement();
                    }

                    // EffectSets follow the HitSets inside the same AttackSet.
                    foreach (BattleRaidRobo.EffectSet effectSet in attackSet.effectSetList)
                    {
                        xmlTextWriter.WriteStartElement("EffectSet");

                        xmlTextWriter.WriteStartElement("TriggerTime");
                        xmlTextWriter.WriteString(effectSet.triggerTime.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("CenterTransName");
                        xmlTextWriter.WriteString(effectSet.centerTransName);
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("EffectId");
                        xmlTextWriter.WriteString(effectSet.effectId.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("Se");
                        xmlTextWriter.WriteString(effectSet.se.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteEndElement();
                    }

                    // Closes AttackSet only after its HitSet and EffectSet children, so they stay
                    // nested inside it.
                    xmlTextWriter.WriteEndElement();
                }

                // Attack patterns follow all AttackSets of the same raid boss.
                foreach (BattleRaidRobo.AttackPattern attackPattern in raidInfo.attackPatternList)
                {
                    xmlTextWriter.WriteStartElement("AttackPattern");

                    // Nodes are written before Weight, Condition and ConditionValue, in list
                    // order. A load rebuilds attackNodeList in that same sequence.
                    foreach (BattleRaidRobo.AttackPattern.AttackNode node in attackPattern.attackNodeList)
                    {
                        xmlTextWriter.WriteStartElement("AttackNode");

                        xmlTextWriter.WriteStartElement("AttackSetId");
                        xmlTextWriter.WriteString(node.attackSetId.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteStartElement("ChaseType");
                        // outRangeType is saved under the ChaseType tag, the name Read maps back
                        // to this field.
                        xmlTextWriter.WriteString(((int)node.outRangeType).ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteEndElement();
                    }

                    xmlTextWriter.WriteStartElement("Weight");
                    xmlTextWriter.WriteString(attackPattern.weight.ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("Condition");
                    xmlTextWriter.WriteString(((int)attackPattern.condition).ToString());
                    xmlTextWriter.WriteEndElement();

                    xmlTextWriter.WriteStartElement("ConditionValue");
                    xmlTextWriter.WriteString(attackPattern.conditionValue.ToString());
                    xmlTextWriter.WriteEndElement();

                    // Closes this AttackPattern; the next pattern or the boss's end tag follows.
                    xmlTextWriter.WriteEndElement();
                }

                // Closes RaidBoss after every AttackSet and AttackPattern, keeping all nested
                // blocks inside it.
                xmlTextWriter.WriteEndElement();
            }

            //NPC
            foreach (StageCreater.NpcRoboInfo npcInfo in _npcInfoList)
            {
                // NPC elements list their fields in a fixed order, with AIType repeated per entry.
                xmlTextWriter.WriteStartElement("Npc");

                xmlTextWriter.WriteStartElement("ID");
                xmlTextWriter.WriteString(npcInfo.id.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("RoboType");
                xmlTextWriter.WriteString(((int)npcInfo.roboType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosX");
                xmlTextWriter.WriteString(npcInfo.posX.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosY");
                xmlTextWriter.WriteString(npcInfo.posY.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Angle");
                xmlTextWriter.WriteString(npcInfo.angle.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackType");
                xmlTextWriter.WriteString(((int)npcInfo.attackType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("WeaponType");
                xmlTextWriter.WriteString(((int)npcInfo.weaponType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("HP");
                xmlTextWriter.WriteString(npcInfo.hp.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackDamage");
                xmlTextWriter.WriteString(npcInfo.attackDamage.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackInterval");
                xmlTextWriter.WriteString(npcInfo.attackInterval.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("AttackRange");
                xmlTextWriter.WriteString(npcInfo.attackRange.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Speed");
                xmlTextWriter.WriteString(npcInfo.speed.ToString());
                xmlTextWriter.WriteEndElement();

                foreach (BattleNpcRobo.AIType aiType in npcInfo.aiList)
                {
                    xmlTextWriter.WriteStartElement("AIType");
                    xmlTextWriter.WriteString(((int)aiType).ToString());
                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteStartElement("ReinforceType");
                xmlTextWriter.WriteString(((int)npcInfo.reinforceType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ReinforceValue");
                xmlTextWriter.WriteString(npcInfo.reinforceValue.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("ReinforceCamera");
                xmlTextWriter.WriteString(((int)npcInfo.reinforceCamera).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("CutinId");
                // CutinId is written only for NPCs.
                xmlTextWriter.WriteString(npcInfo.cutinId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("SkillID");
                xmlTextWriter.WriteString(npcInfo.roboSkillId.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("SkillLevel");
                xmlTextWriter.WriteString(npcInfo.roboSkillLevel.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("SkillChargeOnStart");
                xmlTextWriter.WriteString((npcInfo.isSkillChargeOnStart == true ? 1 : 0).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteEndElement();
            }

            //イベントポイント
            foreach (StageCreater.EventPointInfo eventPoint in _pointInfoList)
            {
                // Event points come last among the entities, just before the root is closed.
                xmlTextWriter.WriteStartElement("EventPoint");

                xmlTextWriter.WriteStartElement("ID");
                xmlTextWriter.WriteString(eventPoint.id.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosX");
                xmlTextWriter.WriteString(eventPoint.posX.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("PosY");
                xmlTextWriter.WriteString(eventPoint.posY.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Type");
                // pointType is saved under the Type tag, matching Read.
                xmlTextWriter.WriteString(((int)eventPoint.pointType).ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Radius");
                xmlTextWriter.WriteString(eventPoint.radius.ToString());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteEndElement();
            }

            //ルートの終了タグを出力
            xmlTextWriter.WriteEndElement();

            //ドキュメントの終了タグを出力
            xmlTextWriter.WriteWhitespace("\n");
            // Written after the root's end tag, so a reader meets it as a trailing comment node.
            // Read's None state ignores such non-element nodes.
            xmlTextWriter.WriteComment("end of document");

            // Completes the document after the trailing comment, closing any element still open.
            xmlTextWriter.WriteEndDocument();

            //Writerとファイルをクローズ
            xmlTextWriter.Close();
            // Closes the file stream after the writer has finished with it.
            fs.Close();

            Debug.Log("StageData Write End.");
        }
        catch (Exception e)
        {
            // Exceptions are logged by message and not rethrown, so the caller cannot tell a
            // failed save from a successful one by return value.
            Debug.LogError(e.Message);
        }
        finally
        {
            // Restores the caller's culture whether or not the save succeeded.
            Thread.CurrentThread.CurrentCulture = prevCulture;
        }
    }

    /// <summary>
    /// Callers use this only after IsStartElement calls, so the current node is content or
    /// end-of-input. On a start element, Skip jumps over the element and its subtree to the next
    /// node after it; on other nodes it moves one node forward. End tags are left alone because
    /// each caller's loop tests for its own closing tag on the next pass. Skipping the end tag
    /// would carry the reader out of the block and hide that tag from the loop.
    /// </summary>
    private static void SkipUnknownNode(XmlTextReader _reader)
    {
        // 未対応のノードは読み飛ばす
        if (_reader.NodeType != XmlNodeType.EndElement)
        {
            _reader.Skip();
        }
    }

    /// <summary>
    /// PvP stages get the "PvpStage_" prefix and others "Stage_", followed by the id. For example,
    /// (12, false) gives "Stage_12" and (12, true) gives "PvpStage_12". The id is formatted with
    /// the current culture, which Read and Write have already set to invariant. Negative ids keep
    /// their minus sign, as in "Stage_-1".
    /// </summary>
    public static string GetStageNameString(int _stageId, bool _isPvp)
    {
        string stageName = (_isPvp ? "PvpStage_" : "Stage_") + _stageId.ToString();
        return stageName;
    }

    /// <summary>
    /// Checks for the file by opening it for reading and closing it at once. Any failure returns
    /// false, including a locked or unreadable file, not only a missing one. Every false is also
    /// logged as an error, so asking about a stage that has no file still adds an error entry.
    /// </summary>
    public static bool CheckExistStageData(int _stageId, bool _isPvp)
    {
        try
        {
            string stageName = GetStageNameString(_stageId, _isPvp);
            FileStream fs = new FileStream(xmlFullPath + stageName + ".xml", FileMode.Open, FileAccess.Read);
            // The stream is closed straight away, so the check leaves no handle on the file.
            fs.Close();

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return false;
        }
    }
}
