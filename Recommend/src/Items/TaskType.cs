namespace Recommend.Items {
    /// <summary>
    /// The QuavaLix member matches the naming of the QuavaLix endpoint constants in DataType.
    /// </summary>
    public enum TaskType {
        /// <summary>
        /// 应用市场任务
        /// </summary>
        MarketPlace,
        QuavaLix
    }
}
