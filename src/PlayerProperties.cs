/*
 * Holds the hero stats of a networked player. It derives damage reduction, move speed and attack
 * interval from the hero's base properties plus the actor's active buff and debuff effects, and
 * maps skill states to skill data. It also syncs name, team and max HP and MP across the network.
 * The owning client loads its hero from NetRoom and sends it to the server, which rebroadcasts
 * every 0.5 s. Each client applies the first broadcast it can, looks the hero up by uid and resets
 * its head bar. The owning client also regenerates HP and MP every five seconds.
 */
using UnityEngine;
using UnityEngine.Networking;
using SoltaRen;

public partial class PlayerProperties : ActorProperties
{
    /// <summary>
    /// Defence at which reduction reaches half. cut = defence / (600 + defence), so armor 200 gives
    /// 200 / 800 = 0.25.
    /// </summary>
    internal const float cutRatio = 600;

    /// <summary>
    /// 每个人物都不同
    /// </summary>
    private HeroSkill[] skills;
    /// <summary>
    /// Null until OnStartLocalPlayer runs or a broadcast is applied; most getters return fallback
    /// values until then.
    /// </summary>
    private HeroProperties properties;

    //五秒钟自动回复血量和魔法
    float recoverTimer = 0;

    /// <summary>
    /// Payload the owning client sends to the server, which rebroadcasts it. maxHP and maxMP seed
    /// the head bar and the IsHPFull and IsMPFull checks.
    /// </summary>
    public struct ExtraData
    {
        internal int currHeroUid;
        internal string heroID;
        internal string userName;
        internal int team;
        internal float maxHP;
        internal float maxMP;
    }
    /// <summary>
    /// 接受服务器广播数据的信号
    /// </summary>
    bool hasReceiveExtraData = false;
    internal ExtraData extraData = new ExtraData();

    internal override float physicalCut
    {
        get
        {
            if (properties == null)
            {
                return 0;
            }

            float defence = properties.armor;
            for (int i = 0; i < actor.buffs.Count; i++)
            {
                DeOrBuff debuff = actor.buffs[i];
                for (int j = 0; j < debuff.effects.Length; j++)
                {
                    DeOrBuffEffect effect = debuff.effects[j];
                    // Exact type match, so subclasses would not count. Percent example: armor 100
                    // with value 20 adds 100 × 0.01 × 20 = 20, giving 120 and a cut of 120 / 720 ≈
                    // 0.167.
                    if (effect.GetType() == typeof(BuffEffectPDef))
                    {
                        //如果使用百分比
                        if (effect.usePercent)
                        {
                            defence += properties.armor * 0.01f * effect.value;
                        }
                        //如果不使用
                        else
                        {
                            defence += effect.value;
                        }
                    }
                }
            }
            return defence / (cutRatio + defence);
        }
    }

    internal override float magicalCut
    {
        get
        {
            if (properties == null)
            {
                return 0;
            }

            float defence = properties.magicResistance;
            for (int i = 0; i < actor.buffs.Count; i++)
            {
                DeOrBuff debuff = actor.buffs[i];
                for (int j = 0; j < debuff.effects.Length; j++)
                {
                    DeOrBuffEffect effect = debuff.effects[j];
                    // Same rule as physicalCut, using magic resistance and BuffEffectMDef.
                    if (effect.GetType() == typeof(BuffEffectMDef))
                    {
                        //如果使用百分比
                        if (effect.usePercent)
                        {
                            defence += properties.magicResistance * 0.01f * effect.value;
                        }
                        //如果不使用
                        else
                        {
                            defence += effect.value;
                        }
                    }
                }
            }
            return defence / (cutRatio + defence);
        }
    }

    internal override float MoveSpeedNormal
    {
        get
        {
            if (properties == null)
            {
                return 0;
            }

            // Base speed without buffs, scaled down by 100, so moveSpeed 350 becomes 3.5.
            float speed = properties.moveSpeed * 0.01f;
            return speed;
        }
    }

    internal override float MoveSpeed
    {
        get
        {
            if (properties == null)
            {
                return 0;
            }

            float speed = properties.moveSpeed * 0.01f;
            for (int i = 0; i < actor.buffs.Count; i++)
            {
                DeOrBuff debuff = actor.buffs[i];
                for (int j = 0; j < debuff.effects.Length; j++)
                {
                    DeOrBuffEffect effect = debuff.effects[j];
                    // Buffs add and debuffs subtract. The clamp to zero runs only right after a
                    // debuff, so a later buff in the loop can still raise the speed from 0. Flat
                    // example: base 350 with a flat debuff of 1 gives 3.5 - 1 = 2.5.
                    if (effect.GetType() == typeof(BuffEffectMoveSpeed))
                    {
                        //如果使用百分比
                        if (effect.usePercent)
                        {
                            speed += properties.moveSpeed * 0.01f * effect.value;
                        }
                        //如果不使用
                        else
                        {
                            speed += effect.value;
                        }
                    }
                    else if (effect.GetType() == typeof(DebuffEffectMoveSpeed))
                    {
                        //如果使用百分比
                        if (effect.usePercent)
                        {
                            speed -= properties.moveSpeed * 0.01f * effect.value;
                        }
                        //如果不使用
                        else
                        {
                            speed -= effect.value;
                        }
                        //保证不小于0
                        if (speed < 0)
                        {
                            speed = 0;
                        }
                    }
                }
            }
            return speed;
        }
    }

    internal override HurtData.Type HurtType(StateController.StateEnum stateEnum)
    {
        // Normal attacks and other non-skill states stay Physical, as does a damageType matching
        // none of the four constants.
        HurtData.Type type = HurtData.Type.Physical;
        HeroSkill skill = null;
        switch (stateEnum)
        {
            case StateController.StateEnum.Skill1:
                skill = skills[0];
                break;
            case StateController.StateEnum.Skill2:
                skill = skills[1];
                break;
            case StateController.StateEnum.Skill3:
                skill = skills[2];
                break;
        }
        if (skill != null)
        {
            switch (skill.damageType)
            {
                case HeroSkill.kDamageTypeNone:
                    type = HurtData.Type.None;
                    break;
                case HeroSkill.kDamageTypePhysical:
                    type = HurtData.Type.Physical;
                    break;
                case HeroSkill.kDamageTypeMagical:
                    type = HurtData.Type.Magical;
                    break;
                case HeroSkill.kDamageTypeReal:
                    type = HurtData.Type.Real;
                    break;
            }
        }
        return type;
    }

    internal override float AttackRadius(StateController.StateEnum stateEnum)
    {
        // Returns 100 before properties load. Skill states use that skill's range in place of
        // attackRange.
        if (properties == null)
        {
            return 100;
        }

        float radius = properties.attackRange;
        switch (stateEnum)
        {
            case StateController.StateEnum.Skill1:
                radius = skills[0].range;
                break;
            case StateController.StateEnum.Skill2:
                radius = skills[1].range;
                break;
            case StateController.StateEnum.Skill3:
                radius = skills[2].range;
                break;
        }
        return radius;
    }

    internal float SpellRange(StateController.StateEnum stateEnum)
    {
        // Same mapping as AttackRadius, but reads each skill's spellRange.
        if (properties == null)
        {
            return 100;
        }

        float radius = properties.attackRange;
        switch (stateEnum)
        {
            case StateController.StateEnum.Skill1:
                radius = skills[0].spellRange;
                break;
            case StateController.StateEnum.Skill2:
                radius = skills[1].spellRange;
                break;
            case StateController.StateEnum.Skill3:
                radius = skills[2].spellRange;
                break;
        }
        return radius;
    }

    internal override float AttackInterval
    {
        get
        {
            if (properties == null)
            {
                return 100;
            }

            // Buffs and debuffs combine as in MoveSpeed, with percent meaning a share of base
            // attackSpeed. Example: attackSpeed 2 with a 50% buff gives 3, so the interval is 1/3
            // s.
            float attackSpeed = properties.attackSpeed;
            for (int i = 0; i < actor.buffs.Count; i++)
            {
                DeOrBuff debuff = actor.buffs[i];
                for (int j = 0; j < debuff.effects.Length; j++)
                {
                    DeOrBuffEffect effect = debuff.effects[j];
                    if (effect.GetType() == typeof(BuffEffectAttackSpeed))
                    {
                        //如果使用百分比
                        if (effect.usePercent)
                        {
                            attackSpeed += properties.attackSpeed * 0.01f * effect.value;
                        }
                        //如果不使用
                        else
                        {
                            attackSpeed += effect.value;
                        }
                    }
                    else if (effect.GetType() == typeof(DebuffEffectAttackSpeed))
                    {
                        //如果使用百分比
                        if (effect.usePercent)
                        {
                            attackSpeed -= properties.attackSpeed * 0.01f * effect.value;
                        }
                        //如果不使用
                        else
                        {
                            attackSpeed -= effect.value;
                        }
                        //保证不能小于0
                        if (attackSpeed < 0)
                        {
                            attackSpeed = 0;
                        }
                    }
                }
            }
            // Reciprocal of attacks per second. If debuffs clamp the speed to 0, float division
            // yields positive infinity.
            return 1 / attackSpeed;
        }
    }

    /// <summary>
    /// 技能冷却时间
    /// </summary>
    internal int SkillCD(int skillNum)
    {
        // Inside the editor every skill reports 2 s.
        if (Application.isEditor)
        {
            return 2;
        }

        // skillNum is 1-based, so 1 reads skills[0]. The cooldown is rounded up, so 7.2 becomes 8.
        return Mathf.CeilToInt(skills[skillNum - 1].coolDownTime);
    }

    /// <summary>
    /// 每个技能点需要的消耗量
    /// </summary>
    internal override float NeedMP(int skillNum)
    {
        // 1-based like SkillCD.
        return skills[skillNum - 1].mpCost;
    }

    /// <summary>
    /// 攻击的时候造成的输出，判断技能的时候分类型统计输出
    /// </summary>
    internal override float OutputHurt(StateController.StateEnum currStateEnum, HurtData.Type hurtType)
    {
        int skillNum = 0;
        float hurt = 0;
        // Switches on the actor's own current state, not on the currStateEnum argument. Attack
        // returns attackPower at once. Skill states return that skill's damage for Physical or
        // Magical, and 0 for Real or None. Any other state keeps skillNum 0, so it reads the first
        // skill's damage.
        switch (actor.stateController.currStateEnum)
        {
            case StateController.StateEnum.Attack:
                if (properties == null)
                {
                    return 0;
                }
                else
                {
                    return properties.attackPower;
                }
                break;
            case StateController.StateEnum.Skill1:
                skillNum = 0;
                break;
            case StateController.StateEnum.Skill2:
                skillNum = 1;
                break;
            case StateController.StateEnum.Skill3:
                skillNum = 2;
                break;
        }
        switch (hurtType)
        {
            case HurtData.Type.Physical:
                hurt = skills[skillNum].damage;
                break;
            case HurtData.Type.Magical:
                hurt = skills[skillNum].damage;
                break;
            case HurtData.Type.Real:
                break;
            case HurtData.Type.None:
                break;
        }
        return hurt;
    }

    public override void OnStartLocalPlayer()
    {
        //初始化本地操控玩家属性和技能信息
        skills = NetRoom.instance.currHeroInfo.skills;
        properties = NetRoom.instance.currHeroInfo.properties;
        //同步一下给其他玩家
        extraData.currHeroUid = NetRoom.instance.currHeroUid;
        extraData.heroID = NetRoom.instance.currHeroInfo.heroID;
        extraData.userName = Account.instance.GetUserName();
        if (string.IsNullOrEmpty(extraData.userName))
        {
            extraData.userName = NetRoom.instance.currHeroInfo.name;
        }
        //如果自己是服务器主机，发送给其他主机的时候声明自己是0队伍，否则是1队伍
        extraData.team = NetworkServer.active ? Team.kBlueTeam : Team.kRedTeam;
        extraData.maxHP = properties.maxHP;
        extraData.maxMP = properties.maxMP;
        CallCmdInitPropertiesToServer(extraData);
    }

    //发送添加签名到所有主机的方法
    [Command]
    void CmdInitPropertiesToServer(ExtraData extraData)
    {
        // Runs on the server: stores the payload, then starts the repeating broadcast.
        // InvokeRepeating finds the method by its string name, so renaming BroadcastExtraData
        // breaks the broadcast without a compile error.
        this.extraData = extraData;

        //开始给玩家同步信息，每0.5秒执行一下
        InvokeRepeating("BroadcastExtraData", 0, 0.5f);
    }

    /// <summary>
    /// 每0.5秒调用一次当前属性
    /// </summary>
    void BroadcastExtraData()
    {
        // Only the server sends the broadcast RPC.
        if (isServer)
        {
            CallRpcBroadcastExtraData(extraData);
        }
    }

    /// <summary>
    /// Applied once per client, and only after the actor has a head bar; until then, later
    /// broadcasts try again. It loads skills and stats by uid, fills the bar to max, clears hasDie,
    /// and the owning client then asks the server to reset its HP and MP.
    /// </summary>
    [ClientRpc]
    void RpcBroadcastExtraData(ExtraData extraData)
    {
        //如果之前没收到过签名
        if (!hasReceiveExtraData && actor.playerHeadBar)
        {
            //更新关于签名的数据
            this.extraData = extraData;
            HeroInfo heroInfo = HeroInfoStore.instance.GetHeroWithUid(extraData.currHeroUid);
            skills = heroInfo.skills;
            properties = heroInfo.properties;
            //重新设置UI
            actor.playerHeadBar.SetName(extraData.userName);
            hp = extraData.maxHP;
            mp = extraData.maxMP;
            actor.playerHeadBar.SetHPMax(hp);
            actor.playerHeadBar.SetHP(hp);
            actor.playerHeadBar.SetMPMax(mp);
            actor.playerHeadBar.SetMP(mp);
            hasDie = false;
            //如果自己是本地操控玩家，向服务器发送自己当前的血量和魔法
            if (actor.isLocalPlayer)
            {
                CallCmdInitHPMP();
            }
            hasReceiveExtraData = true;
        }
    }

    /// <summary>
    /// 告诉服务器自己的血量和魔法
    /// </summary>
    [Command]
    internal void CmdInitHPMP()
    {
        // Runs on the server: resets HP and MP to the synced maxima, clears hasDie, and tells
        // every client to fill its head bar.
        hp = extraData.maxHP;
        mp = extraData.maxMP;
        CallRpcInitHeadBar(extraData.maxHP, extraData.maxMP);
        hasDie = false;
    }

    /// <summary>
    /// 当血量和魔法发过来后，从头顶条初始化
    /// </summary>
    [ClientRpc]
    void RpcInitHeadBar(float maxHP, float maxMP)
    {
        actor.playerHeadBar.SetHPMax(maxHP);
        actor.playerHeadBar.SetHP(maxHP);
        actor.playerHeadBar.SetMPMax(maxMP);
        actor.playerHeadBar.SetMP(maxMP);
    }

    protected override void Update()
    {
        base.Update();

        // Only the owning client regenerates, and only while connected.
        if (isLocalPlayer && BUNetManager.Instance.IsConnected)
        {
            recoverTimer += Time.deltaTime;
            // Every 5 s, adds five seconds' worth of per-second recovery, capped at max. For
            // example, 2 HP per second adds 10. The timer resets to 0, so any overshoot past 5 s
            // is dropped.
            if (recoverTimer >= 5)
            {
                recoverTimer = 0;
                //在服务器更改血量
                hp = hp + properties.hpRecoverPerSecond * 5;
                if (hp > properties.maxHP)
                {
                    hp = properties.maxHP;
                }
                CallCmdSetHP(hp);
                //服务器更改魔法值
                mp = mp + properties.mpRecoverPerSecond * 5;
                if (mp > properties.maxMP)
                {
                    mp = properties.maxMP;
                }
                CallCmdSetMP(mp);

                //没蓝技能图片变化
                for (int i = 1; i <= 3; i++)
                {
                    // Refreshes skill slots 1 to 3 so their MP-shortage look follows the new MP.
                    UIBattle.instance.heroCtrlUI.skills[i].CheckMPEnough();
                }
            }
        }
    }
    
    //管理一个医疗Buff
    [ClientRpc]
    internal void RpcAddOneMedicalBuff()
    {
        // 加入医疗buff
        DeOrBuff medicalBuff = new DeOrBuff(new DeOrBuffEffect[] { new BuffEffectMedical(true, 20) }, 1.5f);
        // Runs on every client: a 1.5 s buff with no source or combat, whose effect restores 20%
        // of max HP and MP once in SetInfo. Only the owning client's AddHPPercent and AddMPPercent
        // change the values.
        medicalBuff.SetInfo(null, null, actor);
        actor.AddBuff(medicalBuff);
    }

    internal override void AddHPPercent(float percentValue)
    {
        if (isLocalPlayer)
        {
            // Example: hp 300, maxHP 1000, 20% gives min(300 + 200, 1000) = 500. The new value
            // goes to the server.
            hp = Mathf.Min(hp + properties.maxHP * percentValue * 0.01f, properties.maxHP);
            CallCmdSetHP(hp);
        }
    }

    internal override void AddMPPercent(float percentValue)
    {
        if (isLocalPlayer)
        {
            mp = Mathf.Min(mp + properties.maxMP * percentValue * 0.01f, properties.maxMP);
            CallCmdSetMP(mp);
        }
    }

    /// <summary>
    /// 根据技能编号获取Buff
    /// </summary>
    /// <param name="skillNum">编号1，2，3</param>
    internal DeOrBuff GetDeOrBuffBySkillNum(int skillNum)
    {
        // skillNum 0 or less gives null; otherwise a new DeOrBuff is built from the 1-based skill
        // on each call.
        if (skillNum > 0)
        {
            return DeOrBuffBuilder.DeOrBuffFromSkill(skills[skillNum - 1]);
        }
        return null;
    }

    internal bool IsHPFull
    {
        get
        {
            // Compares against the synced maxHP, not properties.maxHP, which caps regeneration.
            return hp >= extraData.maxHP;
        }
    }

    internal bool IsMPFull
    {
        get
        {
            return mp >= extraData.maxMP;
        }
    }

    internal HeroSkill GetSkill(int skillNum)
    {
        // 1-based: 1 returns skills[0].
        return skills[skillNum - 1];
    }
}
