using System;
using System.Text;
using UnityEngine;

namespace DanganronpaVotes;

public static class WavUtility
{
    // Parses a PCM WAV file from raw bytes. Returns samples normalized to [-1, 1],
    // or false on failure. Handles 8/16/32-bit integer PCM and rejects other formats such as
    // float; finds the data chunk by scanning rather than hard-coding offset 44.
    public static bool TryParse(byte[] fileBytes, out float[] samples, out int channels, out int sampleRate)
    {
        samples = null;
        channels = 0;
        sampleRate = 0;

        // 44 bytes is the smallest canonical header: 12 bytes RIFF, 24 bytes fmt chunk, 8 bytes
        // data chunk header.
        if (fileBytes.Length < 44) return false;

        string riff = Encoding.ASCII.GetString(fileBytes, 0, 4);
        string wave = Encoding.ASCII.GetString(fileBytes, 8, 4);
        if (riff != "RIFF" || wave != "WAVE") return false;

        int formatTag = 0;
        int bitsPerSample = 0;
        int dataOffset = -1;
        int dataSize = 0;

        int pos = 12;
        while (pos + 8 <= fileBytes.Length)
        {
            string chunkId = Encoding.ASCII.GetString(fileBytes, pos, 4);
            // A size that reads as negative is treated as corrupt below rather than trusted.
            int chunkSize = BitConverter.ToInt32(fileBytes, pos + 4);
            int chunkData = pos + 8;

            if (chunkId == "fmt ")
            {
                // Fields from the chunk start: format tag at 0, channels at 2, sample rate at 4,
                // bits per sample at 14. An extensible format (0xFFFE) keeps the real tag at 24.
                formatTag = BitConverter.ToUInt16(fileBytes, chunkData);
                if (formatTag == 0xFFFE && chunkSize >= 40) formatTag = BitConverter.ToUInt16(fileBytes, chunkData + 24);
                channels = BitConverter.ToInt16(fileBytes, chunkData + 2);
                sampleRate = BitConverter.ToInt32(fileBytes, chunkData + 4);
                bitsPerSample = BitConverter.ToInt16(fileBytes, chunkData + 14);
            }
            else if (chunkId == "data")
            {
                dataOffset = chunkData;
                // Some encoders write chunkSize before knowing the real length, or
                // write a placeholder larger than the file. Clamp to what's actually
                // there rather than reading past the end.
                if (chunkSize < 0 || chunkData + chunkSize > fileBytes.Length)
                    dataSize = fileBytes.Length - chunkData;
                else
                    dataSize = chunkSize;
                break;
            }

            // A bad size on a non-data chunk leaves no way to find the next chunk.
            if (chunkSize < 0 || chunkData + chunkSize > fileBytes.Length)
            {
                // Corrupt chunk size with no usable "data" chunk anywhere to recover the
                // offset from; nothing sensible left to do.
                break;
            }
            pos = chunkData + chunkSize + (chunkSize % 2); // RIFF chunks are word-aligned
        }

        if (dataOffset < 0 || channels <= 0 || sampleRate <= 0) return false;
        if (formatTag != 1) return false;
        if (bitsPerSample <= 0) return false;

        // Integer division, so 12 or 24 bit fall through to the default case and fail; 4 bit gives
        // 0 and is rejected here.
        int bytesPerSample = bitsPerSample / 8;
        if (bytesPerSample <= 0 || dataOffset + dataSize > fileBytes.Length) return false;

        // A trailing partial sample is dropped; 1001 bytes of 16-bit data gives 500 samples.
        int sampleCount = dataSize / bytesPerSample;
        samples = new float[sampleCount];

        switch (bitsPerSample)
        {
            case 16:
                for (int i = 0; i < sampleCount; i++)
                {
                    short s = BitConverter.ToInt16(fileBytes, dataOffset + i * 2);
                    samples[i] = s / 32768f;
                }
                break;
            case 8:
                for (int i = 0; i < sampleCount; i++)
                {
                    // 8-bit PCM is unsigned with silence at 128, so 0 maps to -1 and 255 to about
                    // 0.99.
                    samples[i] = (fileBytes[dataOffset + i] - 128) / 128f;
                }
                break;
            case 32:
                for (int i = 0; i < sampleCount; i++)
                {
                    int s = BitConverter.ToInt32(fileBytes, dataOffset + i * 4);
                    samples[i] = s / (float)int.MaxValue;
                }
                break;
            default:
                return false;
        }

        return true;
    }

    public static AudioClip CreateClip(string name, float[] samples, int channels, int sampleRate)
    {
        // Samples are interleaved, so 2000 stereo samples make 1000 frames.
        int frameCount = samples.Length / channels;
        var clip = AudioClip.Create(name, frameCount, channels, sampleRate, false);
        clip.SetData(samples, 0);
        return clip;
    }

    // Simple single-pole IIR low-pass filter, applied per channel.
    // cutoffHz is the -3dB point; lower values make the wall heavier.
    public static float[] ApplyLowPass(float[] samples, int channels, int sampleRate, float cutoffHz)
    {
        float[] output = new float[samples.Length];
        // Cutoff is held at 10 Hz or more so rc stays finite; at 44100 Hz and 500 Hz cutoff, alpha
        // is about 0.066.
        float rc = 1f / (2f * Mathf.PI * Mathf.Max(cutoffHz, 10f));
        float dt = 1f / Mathf.Max(sampleRate, 1);
        float alpha = dt / (rc + dt);

        for (int c = 0; c < channels; c++)
        {
            // Each channel keeps its own filter state, starting from silence.
            float previous = 0f;
            for (int i = c; i < samples.Length; i += channels)
            {
                previous = previous + alpha * (samples[i] - previous);
                output[i] = previous;
            }
        }

        return output;
    }
}
