/*
 * Bundles one upgrade step's info and result with its use case, its log id and a last-record flag;
 * only StepInfo and StepResult can be replaced after construction.
 */
namespace ZendaZa {
    public class UpgradeLogRecord {

        public bool LastRecord { get; private set; }

        public UseCase CurrentUseCase { get; private set; }

        public StepInfo StepInfo { get; set; }

        public StepResult StepResult { get; set; }

        public string LogId { get; private set; }

        public UpgradeLogRecord(StepInfo stepInfo, StepResult result, UseCase useCase, bool lastRecord, int stepNumber, string logId) {
            LastRecord = lastRecord;
            CurrentUseCase = useCase;
            StepInfo = stepInfo;
            StepResult = result;
            LogId = logId;
        }
    }
}
