using Rendario.Utility;

namespace Rendario.TrainingApps.Common
{
    /// <summary>
    /// Класс для управления пользовательскими аккаунтами (имя, параметры и результаты обучения).
    /// </summary>
    public class AccountManager : AccountManagerBase
    {
        ContentManager contentManager;       

        public UserStatistics ActiveUserStats
        {
            get
            {
                return (UserStatistics)ActiveUserData;
            }
        }

        /// <summary>
        /// The default user is added and made active only when a name is given and the users file
        /// yielded no users. An existing list is left as loaded.
        /// </summary>
        public AccountManager(ContentManager contentManager, string usersFile, string defaultUserName) : base(usersFile)
        {
            this.contentManager = contentManager;
            LoadUsers();

            if(defaultUserName != null)
            {
                if(Names.Length == 0)
                {
                    // добавление default-а, если пользователей не было
                    AddUser(defaultUserName);
                    ActiveUser = defaultUserName;
                }
            }
        }

        /// <summary>
        /// Делегат для создания правильного объекта в файле или потоке.
        /// </summary>
        /// <returns>Созданный объект.</returns>
        protected override IUserData CreateEmptyUserDataObject()
        {
            // Every user record is built with the content manager passed to the constructor.
            return new UserStatistics(contentManager);
        }

        /// <summary>
        /// Записать в файл результат выполнения пользовательского задания.
        /// </summary>
        /// <param name="user">Пользователь, который его выполнял. Если он равен null, то активным пользователем.</param>
        /// <param name="course">Номер курса.</param>
        /// <param name="exercise">Номер задания.</param>
        /// <param name="status">Результат выполнения.</param>
        public void SaveExerciseStatus(string user, int course, int exercise, ExerciseStatus status)
        {
            // A null user means the active user.
            if(user == null)
            {
                user = ActiveUser;
            }

            UserStatistics us = (UserStatistics)users[user];
            us.Statistics[course][exercise] = status;

            // Every single status change rewrites the whole users file at once.
            SaveUsers();
        }
    }
}
