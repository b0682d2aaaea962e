namespace TeldeVio
{
    /// <summary>
    /// What a buff does: buff_effect[0]. The values follow the handler list of EndlessBuffManager.
    /// </summary>
    public enum EndlessBuffEffectType
    {
        AttackAdd = 1,
        Gold = 2,
        ObtainTower = 3,
        DecreaseTowerAttackCD = 4,
        CritProbabilityAdd = 5,
        CritDamageAdd = 6,
        CritBulletAdd = 7,
        SlowDown = 8,
        FireRateAdd = 9,
        SkillLevelUp = 10,
        DecreaseWoodChargeTime = 11
    }
}
