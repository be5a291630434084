/*
 * Pairs an id and display name with a difficulty enum value; these auto-properties raise no change
 * notifications.
 */
using GalaSoft.MvvmLight;
using System;

namespace ExamQueCollect.ViewModel.CommonModels
{
    /// <summary>
    /// 难易程度model
    /// </summary>
    public class DifficultyLevelModel : ViewModelBase
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public Model.Enum.DifficultyLevel DifficultyLevel { get; set; }
    }
}
