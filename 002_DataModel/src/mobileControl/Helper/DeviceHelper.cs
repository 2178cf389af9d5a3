using System.Collections.Generic;
using System.Linq;
using DataModel.Models;

namespace MobileControlLib.Helper
{
    public static class DeviceHelper
    {
        /// <summary>
        /// The eJudge data of every judge of the round, created where missing (added to the context,
        /// not saved), each linked to the known device with its DeviceId.
        /// </summary>
        public static IEnumerable<EjudgeData> CreateEjudgeData(ScrutinusContext context, Round round, IEnumerable<Device> devices)
        {
            var list = new List<EjudgeData>();
            foreach (var judge in round.Competition.GetJudges())
            {
                var data = round.EjudgeData?.FirstOrDefault(e => e.Judge.Id == judge.Id);
                if (data == null)
                {
                    data = new EjudgeData { Judge = judge, Round = round };
                    context.EjudgeDatas.Add(data);
                }

                data.Device = devices.FirstOrDefault(d => data.DeviceId != null && d.DeviceId == data.DeviceId);
                list.Add(data);
            }

            return list;
        }
    }
}
