namespace TeldeVio
{
    /// <summary>
    /// A buff of the run: its row, and how often it was picked and how many rounds it has acted.
    /// </summary>
    public class EndlessBuffConfig
    {
        public endless_buff Config;
        public int SelectCount;
        public int ElapsedEffectWaves;

        public EndlessBuffConfig(endless_buff config)
        {
            Config = config;
        }

        public EndlessBuffEffectType EffectType
        {
            get { return (EndlessBuffEffectType)(int)Config.buff_effect[0]; }
        }

        public EndlessBuffUseTarget UseTarget
        {
            get { return (EndlessBuffUseTarget)Config.target_type[0]; }
        }

        public EndlessBuffLifeCycleType LifeCycleType
        {
            get { return (EndlessBuffLifeCycleType)Config.life_cycle[0]; }
        }

        public int TotalEffectWaves
        {
            get { return Config.life_cycle[1]; }
        }
    }
}
