namespace Config.LanguageCFG
{
    /// <summary>
    /// 界面文本的语言键名
    /// </summary>
    public static class LanguageName
    {
        public const string ContentSummary = nameof(ContentSummary);
        public const string CycleTable = nameof(CycleTable);
        public const string DateSize = nameof(DateSize);
        public const string DisplayTime = nameof(DisplayTime);
        public const string EffectForAllImage = nameof(EffectForAllImage);
        public const string FixedDisplayOneGroup = nameof(FixedDisplayOneGroup);
        public const string MoveTimeSpan = nameof(MoveTimeSpan);
        public const string NumberSize = nameof(NumberSize);
        public const string PublishTime = nameof(PublishTime);
        public const string Repeat = nameof(Repeat);
        public const string ScrollingDisplayOfSingleGroup = nameof(ScrollingDisplayOfSingleGroup);
        public const string ScrollingDisplayOneGroup = nameof(ScrollingDisplayOneGroup);
        public const string StandaloneTable = nameof(StandaloneTable);
        public const string Step = nameof(Step);
        public const string SwitchDisplayOfSingleGroup = nameof(SwitchDisplayOfSingleGroup);
        public const string Title = nameof(Title);
        public const string UnitSize = nameof(UnitSize);
    }
}
