using Ralvidor.Essentials;
using Ralvidor.Utils;

namespace Ralvidor.Essentials
{
    /// <summary>Интерфейс фильтра.</summary>
    public interface IFilter
    {
        /// <summary>Функция вычисляет коэффициенты фильтра</summary>
        /// <param name="Freq">Сигнал изменения частоты в Гц</param>
        void Compute(double Freq);
        /// <summary>Функция применяет фильтр к значению</summary>
        /// <param name="data">Значение, к которому требуется применить фильтр</param>
        /// <returns>Применяемый к значению фильтр</returns>
        float Apply(float data);
        /// <summary>Переключение фильтра в нужное состояние</summary>
        /// <param name="state">Нужное состояние</param>
        /// <returns>Возвращает <b>true</b>, если переключение прошло успешно, иначе <b>false</b></returns>
        bool SetState(FilterState state);
        /// <summary>Проверка фильтра на <b>Frustrated</b>-состояние</summary>
        bool IsFrustrated();
        /// <summary>Установка истории фильтра</summary>
        void SetHistoryData(double[] data);
        /// <summary>Получение текущей истории фильтра</summary>
        double[] GetHistoryData();
    }
}
