// Namespace named by `using DRASAZO.CaiChunJiaRedPacket;` in RealizationPanel and ReceiveRedEnvelopePanel; nothing of it is used.
namespace DRASAZO.CaiChunJiaRedPacket { }
